/*
 * Fetches tax payers for an external party through the injected entity manager and turns the
 * outcome into a Response of TaxPayerResponse, branching on the entity manager's success flag.
 */
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAllTaxPayerForExternalPartyHandler :
    IHandlerWrapper<GetAllTaxPayerForExternalPartyQuery, TaxPayerResponse>
{
    private readonly IEntityManager _entityManager;

    public GetAllTaxPayerForExternalPartyHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<TaxPayerResponse>> Handle(GetAllTaxPayerForExternalPartyQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAllTaxPayerForExternalPartyAsync(request, cancellationToken);
        // When the flag is false, any data is replaced by null; in both branches a null message
        // becomes an empty string, so callers never receive a null message from this handler.
        if (!response.Succeeded)
        {
            return new Response<TaxPayerResponse>(null, false, response.Message ?? "");
        }
        return new Response<TaxPayerResponse>(response.Data, true, response.Message ?? "");
    }
}
