/*
 * Answers the compliant-and-uncompliant tax payer query for the employee dashboard card by passing
 * it, with the cancellation token, to the injected entity manager.
 */
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers;

public class GetCompliantAndUncompliantTaxPayersHandler :
    IHandlerWrapper<GetCompliantAndUncompliantTaxPayersQuery,EmployeeDashboardCardResponseDto>
{
    private readonly IEntityManager _entityManager;

    public GetCompliantAndUncompliantTaxPayersHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<EmployeeDashboardCardResponseDto>> Handle(GetCompliantAndUncompliantTaxPayersQuery request, CancellationToken cancellationToken)
    {
        // The entity manager's Response object is returned itself, not rebuilt, so data, flag and
        // message reach the caller exactly as produced.
        return await _entityManager.GetCompliantAndUncompliantTaxPayersAsync(request, cancellationToken);
    }
}
