/*
 * Returns the tax agents that the entity manager reports as mapped for the given query. The
 * manager's list, success flag and message are relayed as they come.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;
using Domain.Entities.TaxAgents;

namespace Application.Handlers.QueryHandlers
{
    public class GetMappedAgentsHandler : IHandlerWrapper<GetMappedAgentQuery, List<ViewTaxAgent>>
    {
        private readonly IEntityManager _entityManager;

        public GetMappedAgentsHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<ViewTaxAgent>>> Handle(GetMappedAgentQuery request,
            CancellationToken cancellationToken)
        {
            // The query and cancellation token go straight to GetMappedAgents, and no filtering or
            // mapping happens here, so changes to which agents appear belong in the manager.
            var response = await _entityManager.GetMappedAgents(request, cancellationToken);
            // Reports the manager's own success flag, and an absent message becomes an empty string.
            return new Response<List<ViewTaxAgent>>(response .Data,response .Succeeded,response .Message??"");
        }
    }
}
