/*
 * Answers a branch tax agent query by passing the whole query, with the cancellation token, to the
 * injected entity manager's GetBranchTaxAgents and rewrapping the outcome as a Response holding a
 * list of tax agent DTOs, keeping the returned data even when the call fails.
 */
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetBranchTaxAgentHandler :
    IHandlerWrapper<GetBranchTaxAgentQuery, List<TaxAgentDto>>
{
    private readonly IEntityManager _entityManager;

    public GetBranchTaxAgentHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<TaxAgentDto>>> Handle(GetBranchTaxAgentQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetBranchTaxAgents(request, cancellationToken);
        // The success flag is the entity manager's own; a null message becomes an empty string.
        return new Response<List<TaxAgentDto>>(response.Data, response.Succeeded, response.Message ?? "");
    }
}
