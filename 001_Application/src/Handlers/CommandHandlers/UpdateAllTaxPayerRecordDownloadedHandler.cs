/*
 * Handles a request to mark taxpayer records as downloaded. An empty TIN list gets a failure
 * response, and the entity manager is not called for it. Any other request is passed to
 * IEntityManager.UpdateAllTaxPayerRecordDownloaded, and the Data, Succeeded and Message of its
 * result are copied into a new Response.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;

namespace Application.Handlers.CommandHandlers
{
    public class UpdateAllTaxPayerRecordDownloadedHandler : IHandlerWrapper<UpdateAllTaxPayerRecordDownloadedCommand, UpdateAllPayerResponse>
    {
        private readonly IEntityManager _entityManager;

        public UpdateAllTaxPayerRecordDownloadedHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<UpdateAllPayerResponse>> Handle(UpdateAllTaxPayerRecordDownloadedCommand request, CancellationToken cancellationToken)
        {
            // The guard returns early on an empty list, so the entity manager only ever sees
            // requests that name at least one record.
            if (request.collectionReportUpdateDetails.Count == 0)
            {
                return new Response<UpdateAllPayerResponse>(data: null, succeeded: false, message: "The request does not contain any valid Tax Payer Utin. Kindly contact the Administrator.");
            }
            Response<UpdateAllPayerResponse> result = await _entityManager.UpdateAllTaxPayerRecordDownloaded(request, cancellationToken);
            // Only Data, Succeeded and Message are carried over from the entity manager's
            // response.
            return new Response<UpdateAllPayerResponse>(data: result.Data, succeeded: result.Succeeded, message: result.Message);
        }
    }
}
