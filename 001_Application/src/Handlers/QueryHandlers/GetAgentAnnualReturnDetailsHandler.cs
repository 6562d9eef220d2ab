/*
 * Answers an agent annual return query by passing it, with the cancellation token, to the injected
 * entity manager and rewrapping the outcome as a Response holding a list of annual return DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAgentAnnualReturnDetailsHandler :
    IHandlerWrapper<GetAgentAnnualReturnQuery, List<AnnualReturnDto>>
{
    private readonly IEntityManager _entityManager;

    public GetAgentAnnualReturnDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<AnnualReturnDto>>> Handle(GetAgentAnnualReturnQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAgentAnnualReturnDetailsAsync(request, cancellationToken);
        // Data, success flag and message are copied as they are, so a failed result keeps any data
        // it carried and a null message stays null.
        return new Response<List<AnnualReturnDto>>(response.Data, response.Succeeded, response.Message);
    }
}
