/*
 * Registers a non-individual payer. AutoMapper first maps the command into an OthersPayerRequest,
 * and the entity manager then processes it. The manager's IsSuccessful flag and StatusMessage are
 * converted into a string Response whose data holds the message text.
 */
using AutoMapper;
using MediatR;
using Application.Commands;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    /// <summary>
    /// for organization,trust and Church
    /// </summary>
    public class CreateOthersPayerHandler : IHandlerWrapper<CreateOthersPayerCommand, string>
    {
        public CreateOthersPayerHandler(IEntityManager entityManager, ICorporateRegistrationRepository iCorporateRegistrationRepository, IMapper mapper)
        {
            _entityManager = entityManager;
            _iCorporateRegistrationRepository = iCorporateRegistrationRepository;
            _mapper = mapper;
        }

        private readonly ICorporateRegistrationRepository _iCorporateRegistrationRepository;
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public async Task<Response<string>> Handle(CreateOthersPayerCommand request, CancellationToken cancellationToken)
        {

            OthersPayerRequest othersPayerRequest = _mapper.Map<OthersPayerRequest>(request);
            var result = await _entityManager.ProcessOthersPayerRegistrationAsync(othersPayerRequest, cancellationToken);
            // On failure the status is prefixed, so "Duplicate name" becomes data "Transaction
            // Unsuccessful: Duplicate name" with succeeded false.
            if (!result.IsSuccessful)
            {
                return new Response<string>(data: $"Transaction Unsuccessful: {result.StatusMessage}", succeeded: false);
            }


            // A null status message becomes an empty string, so data is never null on success.
            return new Response<string>(data: result.StatusMessage ?? "", succeeded: true);
        }
    }
}
