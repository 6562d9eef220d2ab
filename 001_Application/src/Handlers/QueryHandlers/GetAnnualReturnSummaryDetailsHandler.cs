/*
 * Answers an annual return summary query by passing it, with the cancellation token, to the
 * injected entity manager and rewrapping the outcome as a Response holding a list of agent
 * transaction DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAnnualReturnSummaryDetailsHandler :
    IHandlerWrapper<GetAnnualReturnSummaryQuery, List<AgentTransactionDto>>
{
    private readonly IEntityManager _entityManager;

    public GetAnnualReturnSummaryDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<AgentTransactionDto>>> Handle(GetAnnualReturnSummaryQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAnnualReturnSummaryDetailsAsync(request, cancellationToken);
        // The three parts are copied unchanged, so a failure keeps its data and a null message is
        // passed on as null.
        return new Response<List<AgentTransactionDto>>(response.Data, response.Succeeded, response.Message);
    }
}
