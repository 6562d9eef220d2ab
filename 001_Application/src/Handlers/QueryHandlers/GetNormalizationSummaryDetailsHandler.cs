/*
 * Returns the normalization summary, a list of AgentTransactionDto, for the query by relaying the
 * entity manager's result unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    public class
        GetNormalizationSummaryDetailsHandler : IHandlerWrapper<GetNormalizationSummaryQuery, List<AgentTransactionDto>>
    {
        private readonly IEntityManager _entityManager;

        public GetNormalizationSummaryDetailsHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        public async Task<Response<List<AgentTransactionDto>>> Handle(GetNormalizationSummaryQuery request, CancellationToken cancellationToken)
        {
            // The query and cancellation token go to GetNormalizationSummaryDetailsAsync, which
            // does all selection. This handler only copies Data, Succeeded and Message, so a null
            // message stays null.
            var response = await _entityManager.GetNormalizationSummaryDetailsAsync(request, cancellationToken);
            return new Response<List<AgentTransactionDto>>(response .Data,response.Succeeded,response.Message);
        }
    }
}
