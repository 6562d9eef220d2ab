/*
 * Requests one AgentTransactionDto collection report for agent MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetCollectionReportQuery : IRequestWrapper<AgentTransactionDto>
    {
        public string MainAgentUtin { get; set; }
    }
}
