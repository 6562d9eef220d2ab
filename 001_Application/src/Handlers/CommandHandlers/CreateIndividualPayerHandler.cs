/*
 * Handles the command to register an individual payer by handing the command and cancellation
 * token directly to the entity manager's CreateIndividualPayerRegistrationAsync. That call does
 * all the work. Its Response<string> is returned as it is, so the success flag, data and message
 * all come from the entity manager. The handler adds no checks, mapping or message formatting of
 * its own.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Security.Claims;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;



namespace Application.Handlers.CommandHandlers
{
    public class CreateIndividualPayerHandler : IHandlerWrapper<CreateIndividualPayerCommand, string>
    {
        public  CreateIndividualPayerHandler(IEntityManager entityManager, ICorporateRegistrationRepository iCorporateRegistrationRepository, IMapper mapper)
        {
            _entityManager = entityManager;
            _iCorporateRegistrationRepository = iCorporateRegistrationRepository;
            _mapper = mapper;
        }

        private readonly ICorporateRegistrationRepository _iCorporateRegistrationRepository;
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public async Task<Response<string>> Handle(CreateIndividualPayerCommand request, CancellationToken cancellationToken)
        {
            
            return await _entityManager.CreateIndividualPayerRegistrationAsync(request, cancellationToken);
        }
    }
}
