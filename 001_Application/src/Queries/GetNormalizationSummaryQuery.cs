/*
 * Requests the normalization summary as AgentTransactionDto rows for MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetNormalizationSummaryQuery : IRequestWrapper<List<AgentTransactionDto>>
    {
        public string MainAgentUtin { get; set; }
    }
}
