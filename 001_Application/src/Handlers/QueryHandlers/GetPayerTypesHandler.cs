/*
 * Returns the list of payer types from the entity manager, relaying its data, flag and message.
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
    public class GetPayerTypesHandler:IHandlerWrapper<GetPayerTypesQuery, List<PayerTypesDto>>
    
    {
        private readonly IEntityManager _entityManager;
        

        public GetPayerTypesHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        
        public async Task<Response<List<PayerTypesDto>>>Handle(GetPayerTypesQuery request, CancellationToken cancellationToken)
        {
            // GetPayerTypes returns its result directly rather than a task, so its Data, Succeeded
            // and Message are read immediately, and its work finishes before Handle returns.
            var getPayerType = _entityManager.GetPayerTypes(request, cancellationToken);
            return new Response<List<PayerTypesDto>>(getPayerType.Data, getPayerType.Succeeded, getPayerType.Message);
        }
    }
}
