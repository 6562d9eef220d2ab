/*
 * Looks up a taxpayer's STIN by email and returns the entity manager's response unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    class GetTaxPayerSTINHandler : IHandlerWrapper<GetTaxPayerSTINQuery, string>
    {
        private readonly IEntityManager _entityManager;

        public GetTaxPayerSTINHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        public async Task<Response<string>> Handle(GetTaxPayerSTINQuery request, CancellationToken cancellationToken)
        {
            // Only the email is taken from the query; the manager sets the STIN, the flag and the
            // message.
            return await _entityManager.GetTaxPayerSTINAsync(request.Email, cancellationToken);
        }
    }
}
