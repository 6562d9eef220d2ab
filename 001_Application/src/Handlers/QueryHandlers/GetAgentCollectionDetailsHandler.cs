/*
 * Answers an agent collection query by passing it, with the cancellation token, to the injected
 * entity manager and rewrapping the outcome as a Response holding a list of collection report
 * DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAgentCollectionDetailsHandler :
    IHandlerWrapper<GetAgentCollectionQuery, List<CollectionReportDTO>>
{
    private readonly IEntityManager _entityManager;

    public GetAgentCollectionDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<CollectionReportDTO>>> Handle(GetAgentCollectionQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAgentCollectionDetailsAsync(request, cancellationToken);
        // Nothing is checked or defaulted here: the flag, the data and a possibly null message all
        // reach the caller exactly as the entity manager produced them.
        return new Response<List<CollectionReportDTO>>(response.Data, response.Succeeded, response.Message);
    }
}
