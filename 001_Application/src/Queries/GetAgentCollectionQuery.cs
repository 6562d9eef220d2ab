/*
 * Requests the CollectionReportDTO rows of the agent identified by MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAgentCollectionQuery : IRequestWrapper<List<CollectionReportDTO>>
    {
        public string MainAgentUtin { get; set; }
    }
}
