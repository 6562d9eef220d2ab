/*
 * Produces the payer clean-up records report by asking the entity manager for it. The result's
 * data, flag and message are relayed unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using Domain.Entities.TaxAgents;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    public class GetPayerCleanUpRecordsReportHandler : IHandlerWrapper<PayerCleanUpRecordsQuery, List<PayerCleanUpRecords>>
    {
        private IEntityManager _entityManager;

        public GetPayerCleanUpRecordsReportHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        
        
        public async Task<Response<List<PayerCleanUpRecords>>> Handle(PayerCleanUpRecordsQuery request, CancellationToken cancellationToken)
        {
          // GetPayerCleanUpRecordsReport takes no arguments, so neither the query's contents nor
          // the cancellation token affect which records come back.
          var payerReport = await _entityManager.GetPayerCleanUpRecordsReport();
          return new Response<List<PayerCleanUpRecords>>(payerReport .Data,payerReport.Succeeded,payerReport.Message);
        }
    }
}
