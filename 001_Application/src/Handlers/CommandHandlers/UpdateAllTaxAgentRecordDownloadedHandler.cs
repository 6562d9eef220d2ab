/*
 * Passes a batch of collection report update details to the entity manager's
 * UpdateAllTaxAgentRecordDownloaded. Before that, it rejects any request that contains no details.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    public class UpdateAllTaxAgentRecordDownloadedHandler : IHandlerWrapper<UpdateAllTaxAgentRecordDownloadedCommand, UpdateAllPayerResponse>
    {
        public UpdateAllTaxAgentRecordDownloadedHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public async Task<Response<UpdateAllPayerResponse>> Handle(UpdateAllTaxAgentRecordDownloadedCommand request, CancellationToken cancellationToken)
        {
            // An empty list returns a failed response with null data, and the entity manager is
            // never called. A null list would throw a NullReferenceException at Count.
            if (request.collectionReportUpdateDetails.Count == 0)
            {
                return new Response<UpdateAllPayerResponse>(data: null, succeeded: false, message: "The request does not contain any valid Tax Agent Utin. Kindly contact the Administrator.");
            }
            Response<UpdateAllPayerResponse> result = await _entityManager.UpdateAllTaxAgentRecordDownloaded(request, cancellationToken);

            // The manager's data, flag and message are copied unchanged into a new response.
            return new Response<UpdateAllPayerResponse>(data: result.Data, succeeded: result.Succeeded, message: result.Message);
        }
    }
}
