/*
 * Parameterless request answered with a list of PayerCleanUpRecords entities.
 */
using Application.Wrappers;
using Domain.Entities.TaxAgents;

namespace Application.Queries
{
    public class PayerCleanUpRecordsQuery : IRequestWrapper<List<PayerCleanUpRecords>>
    {
    }
}
