/*
 * Updates payer details through the entity manager and returns a fresh string response that holds
 * only its message and success flag, so any data from the manager is dropped.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    public class PayerUpdateHandler : IHandlerWrapper<PayerUpdateCommand, string>
    {
        public PayerUpdateHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public async Task<Response<string>> Handle(PayerUpdateCommand request, CancellationToken cancellationToken)
        {
            Response<string> result = await _entityManager.UpdatePayerDetailsAsync(request, cancellationToken);
            // Failure and success build the same response: the manager's message, or an empty
            // string if it is null, plus its flag.
            if (!result.Succeeded)
            {
                return new Response<string>(message: result.Message ?? "", succeeded: result.Succeeded);
            }


            return new Response<string>(message: result.Message ?? "", succeeded: result.Succeeded);
        }
    }
}
