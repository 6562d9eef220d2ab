/*
 * Approves an individual taxpayer's registration by handing the command to the entity manager. It
 * returns the resulting RegistrationResponseDto together with the outcome flag and message.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Dtos.TaxPayer;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using MediatR;

namespace Application.Handlers.CommandHandlers
{

    public class ApproveTaxPayerRegistrationCommandHandler : IHandlerWrapper<ApproveTaxPayerRegistrationCommand,
        RegistrationResponseDto>
    {
        private readonly IEntityManager _entityManager;

        public ApproveTaxPayerRegistrationCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<RegistrationResponseDto>> Handle(ApproveTaxPayerRegistrationCommand request,
            CancellationToken cancellationToken)
        {


            // The command goes to the manager without mapping, and its Data is returned on both
            // paths, so a failed approval still carries whatever the manager put in Data.
            var taxPayerRecords = await _entityManager.ApproveIndividualPayerRegistrationAsync(request, cancellationToken);

            // A failure prefixes the manager's message, so "Duplicate" is reported as "Transaction
            // Unsuccessful: Duplicate". A success passes the message through, with null turned
            // into an empty string.
            if (!taxPayerRecords.Succeeded)

                return new Response<RegistrationResponseDto>(taxPayerRecords.Data,
                    false, "Transaction Unsuccessful: " + taxPayerRecords.Message);

            return new Response<RegistrationResponseDto>(taxPayerRecords.Data, true, taxPayerRecords.Message??"");
        }
    }
}
