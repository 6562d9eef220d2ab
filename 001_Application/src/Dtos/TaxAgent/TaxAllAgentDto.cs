/*
 * Minimal agent row: reference number, name and UTIN.
 */
namespace Application.Dtos.TaxAgent
{
    public class TaxAllAgentDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string OrganizationName { get; set; }
        public string TaxAgentUtin { get; set; }
    }
}
