/*
 * Returns taxpayers for a registration query as an IQueryable, wrapped in a response that always
 * reports success.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using Domain.Entities;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    class GetTaxPayerRegistrationHandler : IHandlerWrapper<GetTaxPayerRegistrationQuery, IQueryable<Taxpayer>>
    {
        private readonly IEntityManager _entityManager;

        public GetTaxPayerRegistrationHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<IQueryable<Taxpayer>>> Handle(GetTaxPayerRegistrationQuery request,
            CancellationToken cancellationToken)
        {
            // GetTaxPayerAsync returns the sequence itself with no status, so there is no failure
            // to relay.
            var taxPayerList = await _entityManager.GetTaxPayerAsync(request, cancellationToken);

            // Succeeded is fixed at true and the message is null, so an empty sequence still
            // counts as success.
            return new Response<IQueryable<Taxpayer>>(taxPayerList, true, null);
        }
    }
}
