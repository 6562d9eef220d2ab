/*
 * Links a branch tax agent TIN to a main tax agent TIN.
 */
namespace Application.Dtos.TaxAgent
{
    public class TaxAgentMappingDTO
    {
        public string MainTaxAgentTIN { get; set; }
        public string BranchTaxAgentTIN { get; set; }
        public string CreatedBy { get; set; }
    }
}
