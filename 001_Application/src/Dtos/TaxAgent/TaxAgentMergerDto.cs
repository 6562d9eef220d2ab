/*
 * Merger input with the same four fields as TaxAgentMergerCommand.
 */
namespace Application.Dtos.TaxAgent
{
    public class TaxAgentMergerDto
    {
        public string MainTaxAgentRefNo { get; set; }
        public string MainTaxAgentUtin { get; set; }
        public string CompareTaxAgentUtin { get; set; }
        public string CreatedBy { get; set; }
    }
}
