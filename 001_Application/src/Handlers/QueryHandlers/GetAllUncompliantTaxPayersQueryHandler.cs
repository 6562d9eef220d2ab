/*
 * Answers an uncompliant tax payers query by passing it, with the cancellation token, to the
 * injected entity manager.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAllUncompliantTaxPayersQueryHandler :
    IHandlerWrapper<GetAllUncompliantTaxPayersQuery, List<TaxPayerDetails>>
{
    private readonly IEntityManager _entityManager;

    public GetAllUncompliantTaxPayersQueryHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<TaxPayerDetails>>> Handle(GetAllUncompliantTaxPayersQuery request, CancellationToken cancellationToken)
    {
        // The entity manager's Response object is returned as is rather than rebuilt, so its data,
        // flag and message reach the caller untouched.
        return await _entityManager.GetAllUncompliantTaxPayersAsync(request, cancellationToken);
    }
}
