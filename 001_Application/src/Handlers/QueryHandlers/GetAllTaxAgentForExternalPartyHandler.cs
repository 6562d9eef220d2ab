/*
 * Fetches tax agents for an external party through the injected entity manager and turns the
 * outcome into a Response of TaxAgentResponse, taking one of two branches on the entity manager's
 * success flag.
 */
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAllTaxAgentForExternalPartyHandler :
    IHandlerWrapper<GetAllTaxAgentForExternalPartyQuery, TaxAgentResponse>
{
    private readonly IEntityManager _entityManager;

    public GetAllTaxAgentForExternalPartyHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<TaxAgentResponse>> Handle(GetAllTaxAgentForExternalPartyQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAllTaxAgentForExternalPartyAsync(request, cancellationToken);

        // On failure any returned data is dropped in favour of null, and in both branches a null
        // message becomes an empty string, so a failure with no message yields data null, flag
        // false, message empty.
        if (!response.Succeeded)
        {
            return new Response<TaxAgentResponse>(null, false, response.Message ?? "");
        }
        return new Response<TaxAgentResponse>(response.Data, true, response.Message ?? "");
    }
}
