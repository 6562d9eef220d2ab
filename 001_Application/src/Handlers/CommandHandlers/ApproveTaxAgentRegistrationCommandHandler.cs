/*
 * Approves a tax agent registration and reports the outcome as a string message. The command is
 * mapped to RegisterAgentParameters and run through the entity manager's corporate self-service
 * registration path, the same manager call and parameter type the self-service corporate
 * registration handler uses.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;
using AutoMapper;
using MediatR;

namespace Application.Handlers.CommandHandlers
{
    public class ApproveTaxAgentRegistrationCommandHandler : IHandlerWrapper<ApproveTaxAgentRegistrationCommand, string>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public ApproveTaxAgentRegistrationCommandHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        public async Task<Response<string>> Handle(ApproveTaxAgentRegistrationCommand request, CancellationToken cancellationToken)
        {
            // The manager takes RegisterAgentParameters, so the command is mapped first; this
            // needs an AutoMapper map from ApproveTaxAgentRegistrationCommand to that type.
            var data = _mapper.Map<RegisterAgentParameters>(request);

            var taxRecords = await _entityManager.ProcessCorporateRegistrationSelfServiceAsync(data, cancellationToken);

            // On failure the status message is prefixed, so "Denied" becomes "Transaction
            // Unsuccessful: Denied", and a null status leaves just the prefix. On success the
            // status is returned with null turned into an empty string.
            if (!taxRecords.IsSuccessful)

                return new Response<string>("Transaction Unsuccessful: " + taxRecords.StatusMessage, false);

            return new Response<string>(taxRecords.StatusMessage??"", true);

        }
    }
}
