/*
 * Updates a taxpayer's tax ID by forwarding the command and cancellation token to the entity
 * manager's UpdateTaxPayerTaxIDAsync. Its response is returned unchanged, so every message and
 * success flag comes from that call.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Wrappers;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    public sealed class UpdateTaxPayerTinCommandHandler : IHandlerWrapper<UpdateTaxPayerTinCommand, string>
    {
        public UpdateTaxPayerTinCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        private readonly IEntityManager _entityManager;

        public async Task<Response<string>> Handle(UpdateTaxPayerTinCommand request, CancellationToken cancellationToken)
        {
            return await _entityManager.UpdateTaxPayerTaxIDAsync(request, cancellationToken);
        }

    }
}
