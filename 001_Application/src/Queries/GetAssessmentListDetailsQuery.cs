/*
 * Requests the AssessmentDTO rows of the agent identified by MainAgentUtin.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAssessmentListDetailsQuery : IRequestWrapper<List<AssessmentDTO>>
    {
        public string MainAgentUtin { get; set; }
    }
}
