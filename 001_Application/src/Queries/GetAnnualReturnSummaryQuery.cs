/*
 * Requests annual return summary rows as AgentTransactionDto for agent MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAnnualReturnSummaryQuery : IRequestWrapper<List<AgentTransactionDto>>
    {
        public string MainAgentUtin { get; set; }
    }
}
