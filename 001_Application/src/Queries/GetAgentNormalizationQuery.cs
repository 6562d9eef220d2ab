/*
 * Requests the NormalizationDTO rows of the agent identified by MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAgentNormalizationQuery : IRequestWrapper<List<NormalizationDTO>>
    {
        public string MainAgentUtin { get; set; }
    }
}
