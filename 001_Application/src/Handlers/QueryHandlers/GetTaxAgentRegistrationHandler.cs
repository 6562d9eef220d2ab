/*
 * Lists tax agent registration requests by passing the query to the entity manager. The response
 * it builds is returned without change.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class
        GetTaxAgentRegistrationHandler : IHandlerWrapper<GetTaxAgentRegistrationQuery,
            List<TaxAgentRegistrationRequestDto>>
    {
        private readonly IEntityManager _entityManager;

        public GetTaxAgentRegistrationHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<TaxAgentRegistrationRequestDto>>> Handle(GetTaxAgentRegistrationQuery request,
            CancellationToken cancellationToken)
        {
            // Any filtering, paging or message text comes from GetAllTaxAgentRegistrationAsync;
            // this handler adds nothing to the response.
            return await _entityManager.GetAllTaxAgentRegistrationAsync(request, cancellationToken);
        }
    }
}
