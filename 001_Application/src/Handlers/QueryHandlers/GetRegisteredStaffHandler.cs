/*
 * Lists the staff registered under a tax agent, found by the agent's UTIN. Success is judged by
 * whether any staff came back.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using Domain.Entities.TaxAgents;
using MediatR;
using System.Linq;
using Application.Commands;

namespace Application.Handlers.QueryHandlers
{
    class GetRegisteredStaffHandler : IHandlerWrapper<GetRegisteredStaffQuery, List<ViewTaxPayerDto>>
    {
        private readonly IEntityManager _entityManager;

        public GetRegisteredStaffHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<ViewTaxPayerDto>>> Handle(GetRegisteredStaffQuery request,
            CancellationToken cancellationToken)
        {
            // The manager returns a plain list, so there is no message from it to pass on.
            var registeredStaff = await _entityManager.GetRegisterStaff(request.TaxAgentUtin);

            // Succeeded is true only for a non-empty list. An agent with no staff yields an empty
            // list and Succeeded false, and Message is left unset.
            return new Response<List<ViewTaxPayerDto>>
            {
                Data = registeredStaff,
                Succeeded = registeredStaff.Any()
            };
        }
    }
}
