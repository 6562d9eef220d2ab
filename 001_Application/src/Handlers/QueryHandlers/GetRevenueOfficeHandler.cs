/*
 * Loads revenue offices from the entity manager and returns them. The data is replaced with null
 * whenever the manager reports failure.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    public class GetRevenueOfficeHandler : IHandlerWrapper<GetRevenueOfficeQuery, List<RevenueOfficeDto>>

    {
        private readonly IEntityManager _entityManager;
        

        public GetRevenueOfficeHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<RevenueOfficeDto >>> Handle(GetRevenueOfficeQuery request,
            CancellationToken cancellationToken)
        {
            // Nothing from the query is used here; only the cancellation token reaches
            // GetRevenueOfficeAsync.
            var revenueOfficeLists = await _entityManager.GetRevenueOfficeAsync(cancellationToken);
            // Failure returns null data, so callers cannot read a list next to Succeeded false.
            // Both paths turn a null message into an empty string.
            if (!revenueOfficeLists.Succeeded)
            {
                return new Response<List<RevenueOfficeDto>>(null, false, revenueOfficeLists.Message??"");
            }

            return new Response<List<RevenueOfficeDto>>(revenueOfficeLists.Data, true, revenueOfficeLists.Message ?? "");
        }
    }
}
