/*
 * Returns a tax agent count result for a tax agent TIN. The entity manager's response is awaited
 * and handed back untouched.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using Domain.Entities;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    public class GetTaxAgentByTaxAgentTINHandler:IHandlerWrapper< GetTaxAgentByTaxAgentTINQuery,TaxAgentCountDto>
    {
        private readonly IEntityManager _entityManager;
        
        
        public GetTaxAgentByTaxAgentTINHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        
        public async Task<Response<TaxAgentCountDto>> Handle(GetTaxAgentByTaxAgentTINQuery request, CancellationToken cancellationToken)
        {
            // The manager already builds the Response, so its flag, message and data reach the
            // caller exactly as they were set there.
            return await _entityManager.GetTaxAgentsByTaxAgentTin(request, cancellationToken);
        }
    }
}
