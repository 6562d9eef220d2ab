/*
 * Requests the summary list of AgentTransactionDto rows for agent MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAssessmentRepositorySummaryQuery : IRequestWrapper<List<AgentTransactionDto>>
    {
        public string MainAgentUtin { get; set; }
    }
}
