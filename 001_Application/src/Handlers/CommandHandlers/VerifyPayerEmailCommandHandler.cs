/*
 * Verifies a payer's email through the entity manager's VerifyUserEmailAsync and returns its
 * string response unchanged.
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
    public class VerifyPayerEmailCommandHandler : IHandlerWrapper<VerifyPayerEmailCommand, string>
    {
        public VerifyPayerEmailCommandHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        readonly IEntityManager _entityManager;
        readonly IMapper _mapper;

        public async Task<Response<string>> Handle(VerifyPayerEmailCommand request, CancellationToken cancellationToken)
        {
            // Only the command's PayerUtin and the cancellation token reach the entity manager;
            // nothing else on the command is read here.
            return await _entityManager.VerifyUserEmailAsync(request.PayerUtin, cancellationToken);
        }

    }
}
