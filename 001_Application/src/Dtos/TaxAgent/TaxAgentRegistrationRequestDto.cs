/*
 * Mapped from TaxAgentRegistrationRequest by name. DateCreated and the two int ids are not
 * nullable, so a missing value reads as MinValue or 0.
 */
namespace Application.Dtos.TaxAgent
{
    public class TaxAgentRegistrationRequestDto
    {
        public int TaxAgentRegistrationRequestId { get; set; }
        public string TaxAgentTin { get; set; }
        public int WorkFlowRiskRegisterId { get; set; }
        public string Status { get; set; }
        public DateTime DateCreated { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string OrganizationName { get; set; }
    }
}
