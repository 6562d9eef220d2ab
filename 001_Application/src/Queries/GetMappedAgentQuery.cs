/*
 * Requests the ViewTaxAgent entities mapped under the main tax agent MainTaxAgentTIN.
 */
using Application.Wrappers;
using Domain.Entities.TaxAgents;

namespace Application.Queries
{
    public class GetMappedAgentQuery : IRequestWrapper<List<ViewTaxAgent>>
    {
        public string MainTaxAgentTIN { get; set; }
    }
}
