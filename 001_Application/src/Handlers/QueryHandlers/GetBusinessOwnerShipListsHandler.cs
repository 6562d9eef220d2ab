/*
 * Fetches the business ownership list through the injected entity manager and turns the outcome
 * into a Response holding a list of ownership DTOs, branching on the entity manager's success
 * flag.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetBusinessOwnerShipListsHandler :
    IHandlerWrapper<GetBusinessOwnerShipListsQuery, List<BusinessOwnshipDto>>
{
    private readonly IEntityManager _entityManager;

    public GetBusinessOwnerShipListsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<BusinessOwnshipDto>>> Handle(GetBusinessOwnerShipListsQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetBusinessOwnerShipListsAsync(cancellationToken);
        // On failure any data is dropped and null is returned with a false flag; in both branches
        // a null message is replaced by an empty string.
        if (!response.Succeeded)
        {
            return new Response<List<BusinessOwnshipDto>>(null, false, response.Message ?? "");
        }
        return new Response<List<BusinessOwnshipDto>>(response.Data, true, response.Message ?? "");
    }
}
