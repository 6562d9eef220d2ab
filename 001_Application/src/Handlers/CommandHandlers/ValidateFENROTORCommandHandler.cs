/*
 * Validates a payer by asking the entity manager's ValidatePayerFENROTORAsync for the payer's
 * details. The result is returned in a new Response<PayerDetails>. The class is internal, so
 * outside this assembly code cannot name it directly.
 */
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    internal class ValidateFENROTORCommandHandler : IHandlerWrapper<ValidateFENROTORCommand, PayerDetails>
    {
        public ValidateFENROTORCommandHandler(IEntityManager entityManager, ICorporateRegistrationRepository iCorporateRegistrationRepository, IMapper mapper)
        {
            _entityManager = entityManager;
            _iCorporateRegistrationRepository = iCorporateRegistrationRepository;
            _mapper = mapper;
        }

        private readonly ICorporateRegistrationRepository _iCorporateRegistrationRepository;
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public async Task<Response<PayerDetails>> Handle(ValidateFENROTORCommand request, CancellationToken cancellationToken)
        {

            // Perform Tin Validation
            Response<PayerDetails> tinValidationResult = await _entityManager.ValidatePayerFENROTORAsync(request);


            // Only the data, success flag and message are copied into the fresh response, so other
            // fields of the validation result, such as Errors, are not carried over.
            return new Response<PayerDetails>(tinValidationResult.Data,
                tinValidationResult.Succeeded,
                tinValidationResult.Message);


        }

    }
}
