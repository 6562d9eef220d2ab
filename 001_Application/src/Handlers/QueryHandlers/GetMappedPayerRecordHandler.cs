/*
 * Fetches mapped payer records for a query from the entity manager. It returns them as
 * MappedPayerRecordDto items with the manager's flag and message.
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
    public class GetMappedPayerRecordHandler : IHandlerWrapper<GetMappedPayerRecordQuery, List<MappedPayerRecordDto>>
    {
        private readonly IEntityManager _entityManager;
        
        public GetMappedPayerRecordHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        
        public async Task<Response<List<MappedPayerRecordDto>>>Handle(GetMappedPayerRecordQuery request, CancellationToken cancellationToken)
        {
            // GetMappedPayerRecordsAsync takes only the query; the cancellation token given to
            // Handle is not passed on.
            var response = await _entityManager.GetMappedPayerRecordsAsync(request);
            
                // A null message is passed through as null rather than being replaced with an
                // empty string.
                return new Response<List<MappedPayerRecordDto>>(response.Data, response.Succeeded, response.Message);
        }
    }
}
