/*
 * Asks to merge the agent compared against into the main agent; it carries the same four fields as
 * TaxAgentMergerDto, and its result is untyped.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class TaxAgentMergerCommand : IRequestWrapper<object>
    {
        public string MainTaxAgentRefNo { get; set; }
        public string MainTaxAgentUtin { get; set; }
        public string CompareTaxAgentUtin { get; set; }
        public string CreatedBy { get; set; }
    }
}
