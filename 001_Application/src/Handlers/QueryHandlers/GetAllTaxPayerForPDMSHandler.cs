/*
 * Fetches tax payers for PDMS through the injected entity manager and turns the outcome into a
 * Response of TaxPayerResponse, branching on the entity manager's success flag.
 */
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAllTaxPayerForPDMSHandler :
    IHandlerWrapper<GetAllTaxPayerForPDMSQuery, TaxPayerResponse>
{
    private readonly IEntityManager _entityManager;

    public GetAllTaxPayerForPDMSHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<TaxPayerResponse>> Handle(GetAllTaxPayerForPDMSQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAllTaxPayerForPDMSAsync(request, cancellationToken);
        // A failure is rebuilt with null data, and a success with its data and a true flag; either
        // way a null message is turned into an empty string.
        if (!response.Succeeded)
        {
            return new Response<TaxPayerResponse>(null, false, response.Message ?? "");
        }
        return new Response<TaxPayerResponse>(response.Data, true, response.Message ?? "");
    }
}
