/*
 * Returns tax agents drawn from registration records as a queryable sequence. The entity manager's
 * response is passed back unchanged.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    class GetTaxAgentFromRegistrationHandler : IHandlerWrapper<GetTaxAgentFromRegistrationQuery, IQueryable<ViewTaxAgentDto>>
    {
        private readonly IEntityManager _entityManager;

        public GetTaxAgentFromRegistrationHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<IQueryable<ViewTaxAgentDto>>> Handle(GetTaxAgentFromRegistrationQuery request,
            CancellationToken cancellationToken)
        {
            // Because the data is an IQueryable, the query behind it can run when it is enumerated
            // rather than here, so the caller must consume it while its source is still usable.
            return await _entityManager.GetAllTaxAgentFromRegistrationAsync(request, cancellationToken);
        }
    }
}
