/*
 * Validates a STIN and returns the StinValidationStatusDto response from the entity manager
 * unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    class ValidateSTINNewQueryHandler : IHandlerWrapper<ValidateSTINNewQuery, StinValidationStatusDto>
    {
        private readonly IEntityManager _entityManager;

        public ValidateSTINNewQueryHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        public async Task<Response<StinValidationStatusDto>> Handle(ValidateSTINNewQuery request, CancellationToken cancellationToken)
        {
            // Only the STIN from the query is passed to ValidateSTINAsync; the cancellation token
            // is not forwarded.
            return await _entityManager.ValidateSTINAsync(request.STIN);
        }
    }
}
