/*
 * Loads the marital status list from the entity manager and wraps it in a response. The data is
 * dropped whenever the manager reports failure.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using Domain.Entities;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    public class GetMaritalStatusListHandler : IHandlerWrapper<GetMaritalStatusListQuery, List<MaritalStatus>>
    {
        private readonly IEntityManager _entityManager;

        public GetMaritalStatusListHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<MaritalStatus>>> Handle(GetMaritalStatusListQuery request,
            CancellationToken cancellationToken)
        {
           var maritalStatusList = await _entityManager.GetMaritalStatusListAsync(cancellationToken);
           // On failure the data is replaced by null, so callers never see a list alongside
           // Succeeded false; a null message becomes an empty string.
           if (!maritalStatusList.Succeeded)
           {
               return new Response<List<MaritalStatus>>(null, false, maritalStatusList.Message??"");
           }
           
           // On success the flag is set to true explicitly, and a null message again becomes an
           // empty string.
           return new Response<List<MaritalStatus>>(maritalStatusList .Data,true,maritalStatusList.Message??"");

        }
     }
}
