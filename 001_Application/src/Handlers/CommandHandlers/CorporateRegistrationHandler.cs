/*
 * Registers a corporate taxpayer. The command is mapped to a CorporatePayerRequest and passed to
 * the entity manager's ProcessCorporateRegistrationAsync, and the returned status is reported as a
 * string response.
 */
using System.Security.Cryptography.X509Certificates;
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
    public class CorporateRegistrationHandler:IHandlerWrapper<CreateCorporatePayerCommand, string>
    
    {
        private readonly ICorporateRegistrationRepository _iCorporateRegistrationRepository;
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        /// <summary>
        /// All three dependencies arrive through the constructor, so the container must be able to
        /// supply IEntityManager, ICorporateRegistrationRepository and IMapper.
        /// </summary>
        public CorporateRegistrationHandler(IEntityManager entityManager, ICorporateRegistrationRepository iCorporateRegistrationRepository, IMapper mapper)
        {
            _entityManager = entityManager;
            _iCorporateRegistrationRepository = iCorporateRegistrationRepository;
            _mapper = mapper;
        }
    

        public async Task<Response<string>> Handle(CreateCorporatePayerCommand request, CancellationToken cancellationToken)
        {
            // The mapping needs an AutoMapper configuration from CreateCorporatePayerCommand to
            // CorporatePayerRequest; without one, Map throws before the manager is reached.
            var data = _mapper.Map<CorporatePayerRequest>(request);
            var taxRecords = await _entityManager.ProcessCorporateRegistrationAsync(data, cancellationToken);

            // IsSuccessful decides the outcome. A failure prefixes the status message with
            // "Transaction Unsuccessful: ", while a success passes the status through with null
            // replaced by an empty string.
            if (!taxRecords.IsSuccessful)

                return new Response<string>("Transaction Unsuccessful: " + taxRecords.StatusMessage, false);

            return new Response<string>(taxRecords.StatusMessage??"", true);
        }
    }
}
