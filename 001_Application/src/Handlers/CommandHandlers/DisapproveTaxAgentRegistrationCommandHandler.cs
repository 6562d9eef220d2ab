/*
 * Disapproves a tax agent registration through the entity manager. Its IsSuccessful and
 * StatusMessage result becomes a MessageClass response that carries only a message and a flag.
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
    public class DisapproveTaxAgentRegistrationCommandHandler : IHandlerWrapper<DisapproveTaxAgentRegistrationCommand, MessageClass>
    {
        public DisapproveTaxAgentRegistrationCommandHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
        }

        private readonly IEntityManager _entityManager;

        public async Task<Response<MessageClass>> Handle(DisapproveTaxAgentRegistrationCommand request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.DisapproveTaxAgentRegistration(request, cancellationToken);
            // A failure gets an "Unsuccessful: " prefix, so status "Not found" returns
            // "Unsuccessful: Not found". On success a null status becomes empty.
            if (!result.IsSuccessful)
            {
                return new Response<MessageClass>(message: $"Unsuccessful: {result.StatusMessage}", succeeded: false);
            }
            return new Response<MessageClass>(message: result.StatusMessage ?? "", succeeded: true);
        }
    }
}
