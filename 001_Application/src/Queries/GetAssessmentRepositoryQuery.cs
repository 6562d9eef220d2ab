/*
 * Requests a single AgentTransactionDto, not a list, for agent MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAssessmentRepositoryQuery : IRequestWrapper<AgentTransactionDto>
    {
        public string MainAgentUtin { get; set; }
    }
}
