/*
 * Fetches the gender list through the injected entity manager and turns the outcome into a
 * Response holding a list of gender entities, branching on the entity manager's success flag.
 */
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using Domain.Entities;

namespace Application.Handlers.QueryHandlers;

public class GetGenderListHandler :
    IHandlerWrapper<GetGenderListQuery, List<Gender>>
{
    private readonly IEntityManager _entityManager;

    public GetGenderListHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<Gender>>> Handle(GetGenderListQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetGenderListAsync(cancellationToken);
        // If the call failed, any data is discarded in favour of null; in both branches a null
        // message becomes an empty string, so the caller always gets a non-null message.
        if (!response.Succeeded)
        {
            return new Response<List<Gender>>(null, false, response.Message ?? "");
        }
        return new Response<List<Gender>>(response.Data, true, response.Message ?? "");
    }
}
