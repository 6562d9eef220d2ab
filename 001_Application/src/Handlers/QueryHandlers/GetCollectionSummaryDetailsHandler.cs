/*
 * Answers a collection summary query by passing it, with the cancellation token, to the injected
 * entity manager and rewrapping the outcome as a Response holding a list of agent transaction
 * DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetCollectionSummaryDetailsHandler :
    IHandlerWrapper<GetCollectionSummaryQuery, List<AgentTransactionDto>>
{
    private readonly IEntityManager _entityManager;

    public GetCollectionSummaryDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<AgentTransactionDto>>> Handle(GetCollectionSummaryQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetCollectionSummaryDetailsAsync(request, cancellationToken);
        // All three parts are copied as they are, so a failure keeps whatever data it carried and
        // a null message stays null.
        return new Response<List<AgentTransactionDto>>(response.Data, response.Succeeded, response.Message);
    }
}
