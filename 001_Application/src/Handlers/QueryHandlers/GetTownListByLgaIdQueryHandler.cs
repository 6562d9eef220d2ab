/*
 * Lists the towns for the local government area named in the query. The data is dropped whenever
 * the entity manager reports failure.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using Domain.Entities;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    public class GetTownListByLgaIdQueryHandler : IHandlerWrapper<GetTownListByLgaIdQuery, List<TownDto>>

    {
         private readonly IEntityManager _entityManager;

        public GetTownListByLgaIdQueryHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<TownDto>>> Handle(GetTownListByLgaIdQuery request,
            CancellationToken cancellationToken)
        {
            // The whole query and the cancellation token go to GetAllTownListByLgaIdAsync.
            var townList = await _entityManager.GetAllTownListByLgaIdAsync(request, cancellationToken);
            // On failure the data becomes null; on success the list is returned with Succeeded
            // true. Either way, a null message becomes an empty string.
            if (!townList.Succeeded)
            {
                return new Response<List<TownDto>>(null, false, townList.Message??"" );
            }

            return new Response<List<TownDto>>(townList.Data, true, townList.Message??"");
        }
    }
}
