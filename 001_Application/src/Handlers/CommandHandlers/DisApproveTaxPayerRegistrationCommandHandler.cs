/*
 * Disapproves an individual payer registration through the entity manager and reshapes its
 * response for the caller.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;
using Domain.Entities;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    public class DisApproveTaxPayerRegistrationCommandHandler : IHandlerWrapper<DisApproveTaxPayerRegistrationCommand, string>
    {
        public DisApproveTaxPayerRegistrationCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;

        }

        private readonly IEntityManager _entityManager;

        public async Task<Response<string>> Handle(DisApproveTaxPayerRegistrationCommand request, CancellationToken cancellationToken)
        {
            
            var result = await _entityManager.DisApproveIndividualPayerRegistrationAsync(request, cancellationToken);
            // On failure the manager's message goes into data with a "Transaction Unsuccessful: "
            // prefix, and the manager's own data is not kept.
            if (!result.Succeeded)
            {
                return new Response<string>(data: $"Transaction Unsuccessful: {result.Message}", succeeded: false);
            }

            // On success the manager's data and message both pass through, with a null message
            // replaced by an empty string.
            return new Response<string>(data: result.Data, succeeded: true, message: result.Message ?? "");
        }
    }
}
