using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

/// <summary>
/// Handles GetTaxAgentQuery via GetAllTaxAgents(PagedRequest), which reads AllRecord.
/// </summary>
public class GetMainTaxAgentHandler :
    IHandlerWrapper<GetTaxAgentQuery, List<TaxAgentDto>>
{
    private readonly IEntityManager _entityManager;

    public GetMainTaxAgentHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<TaxAgentDto>>> Handle(GetTaxAgentQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAllTaxAgents(request, cancellationToken);
        // Data, success flag and message pass through unchanged.
        return new Response<List<TaxAgentDto>>(response.Data, response.Succeeded, response.Message);
    }
}
