/*
 * Requests the summary list of AgentTransactionDto collection rows for MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetCollectionSummaryQuery : IRequestWrapper<List<AgentTransactionDto>>
    {
        public string MainAgentUtin { get; set; }
    }
}
