/*
 * Validates a STIN and returns the entity manager's true-or-false response unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    class ValidateSTINQueryHandler : IHandlerWrapper<ValidateSTINQuery, bool>
    {
        private readonly IEntityManager _entityManager;

        public ValidateSTINQueryHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<bool>> Handle(ValidateSTINQuery request, CancellationToken cancellationToken)
        {
            // Calls ValidateSTIN, not the ValidateSTINAsync used by the other STIN handler, and
            // passes only the STIN.
            return await _entityManager.ValidateSTIN(request.STIN);
        }
    }
}
