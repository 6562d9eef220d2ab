/*
 * Requests AnnualReturnDto rows for agent MainAgentUtin in Year, which is a string.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAgentAnnualReturnQuery : IRequestWrapper<List<AnnualReturnDto>>
    {
        public string MainAgentUtin { get; set; }
        public string Year { get; set; }
    }
}
