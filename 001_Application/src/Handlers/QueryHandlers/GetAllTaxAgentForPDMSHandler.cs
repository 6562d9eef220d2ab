/*
 * Fetches tax agents for PDMS through the injected entity manager and turns the outcome into a
 * Response of TaxAgentResponse, branching on the entity manager's success flag.
 */
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAllTaxAgentForPDMSHandler :
    IHandlerWrapper<GetAllTaxAgentForPDMSQuery, TaxAgentResponse>
{
    private readonly IEntityManager _entityManager;

    public GetAllTaxAgentForPDMSHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<TaxAgentResponse>> Handle(GetAllTaxAgentForPDMSQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAllTaxAgentForPDMSAsync(request, cancellationToken);

        // A failure is rebuilt with null data, while a success is rebuilt with its data and an
        // explicit true flag; either way a null message is replaced by an empty string.
        if (!response.Succeeded)
        {
            return new Response<TaxAgentResponse>(null, false, response.Message ?? "");
        }
        return new Response<TaxAgentResponse>(response.Data, true, response.Message ?? "");
    }
}
