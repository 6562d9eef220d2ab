/*
 * Lists pending taxpayer registrations as TaxPayerTemp records. The query goes to the entity
 * manager and its result is relayed.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal and only visible inside its
    /// assembly.
    /// </summary>
    class GetPendingTaxPayerRegistrationHandler : IHandlerWrapper<GetPendingTaxPayerRegistrationQuery, List<TaxPayerTemp>>
    {
        private readonly IEntityManager _entityManager;

        public GetPendingTaxPayerRegistrationHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        
        public async Task<Response<List<TaxPayerTemp>>> Handle(GetPendingTaxPayerRegistrationQuery request, CancellationToken cancellationToken)
        {
            // GetPendingTaxPayerAsync decides which registrations count as pending; its message is
            // passed through even when null.
            var response = await _entityManager.GetPendingTaxPayerAsync(request, cancellationToken);
            
            return new Response<List<TaxPayerTemp>>(response .Data,response.Succeeded,response.Message);
        }
        
        
    }
}
