/*
 * Hands back the entity manager's Response of tax agent DTOs for a GetAllTaxAgentQuery without
 * rewrapping it.
 */
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAllTaxAgentHandler :
    IHandlerWrapper<GetAllTaxAgentQuery, IQueryable<TaxAllAgentDto>>
{
    private readonly IEntityManager _entityManager;

    public GetAllTaxAgentHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    /// <summary>
    /// There is no await, so the call runs synchronously and its result comes back in an already
    /// completed task; nothing here enumerates the IQueryable.
    /// </summary>
    public async Task<Response<IQueryable<TaxAllAgentDto>>> Handle(GetAllTaxAgentQuery request, CancellationToken cancellationToken)
    {
        return _entityManager.GetAllTaxAgents(request, cancellationToken);
    }
}
