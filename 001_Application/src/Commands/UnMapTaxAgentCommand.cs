/*
 * Unmaps a list of branch tax agent TINs; Caller names who asked.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class UnMapTaxAgentCommand : IRequestWrapper<object>
    {
        public List<string> BranchTaxAgentTin { get; set; }
        public string Caller { get; set; }
    }
}
