/*
 * Returns the list of states for a query by relaying the entity manager's data and success flag. A
 * null message is turned into an empty string.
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
    public class GetStateListyHandler : IHandlerWrapper<GetStateListQuery, List<StateDto >>
    {
        private IEntityManager _entityManager;
        
        public GetStateListyHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        
        
        public async Task<Response<List<StateDto>>> Handle(GetStateListQuery request,
            CancellationToken cancellationToken)
        {
            // Both the query and the cancellation token reach GetStateListAsync, which does any
            // filtering. The flag is copied as is, so a failure still passes along whatever Data
            // holds.
            var getStateList = await _entityManager.GetStateListAsync(request, cancellationToken);
            return new Response<List<StateDto>>(getStateList.Data, getStateList.Succeeded, getStateList.Message??"");
        }
    }
}
