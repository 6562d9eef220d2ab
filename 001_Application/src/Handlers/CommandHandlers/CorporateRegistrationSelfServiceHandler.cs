/*
 * Handles corporate self-service registration and returns the resulting status message. The
 * command is mapped to RegisterAgentParameters and processed by
 * ProcessCorporateRegistrationSelfServiceAsync, the same manager call and parameter type that the
 * agent-registration approval handler drives.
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
    public class CorporateRegistrationSelfServiceHandler : IHandlerWrapper<CreateCorporatePayerSelfServiceCommand, string>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public CorporateRegistrationSelfServiceHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        public async Task<Response<string>> Handle(CreateCorporatePayerSelfServiceCommand request, CancellationToken cancellationToken)
        {
            // Requires an AutoMapper map from CreateCorporatePayerSelfServiceCommand to
            // RegisterAgentParameters.
            var data = _mapper.Map<RegisterAgentParameters>(request);

            var taxRecords = await _entityManager.ProcessCorporateRegistrationSelfServiceAsync(data, cancellationToken);

            // For a status of "Exists", a failure response reads "Transaction Unsuccessful:
            // Exists". On success the status is returned as is, or as an empty string when null.
            if (!taxRecords.IsSuccessful)

                return new Response<string>("Transaction Unsuccessful: " + taxRecords.StatusMessage, false);

            return new Response<string>(taxRecords.StatusMessage??"", true);

        }
    }
}
