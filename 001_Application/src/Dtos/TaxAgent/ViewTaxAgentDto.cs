/*
 * The result of SearchAgentRecordCommand. It is also mapped from TaxAgentRegistrationRequest,
 * where TaxAgentUtin is taken from the source's TaxAgentTin.
 */
namespace Application.Dtos.TaxAgent
{
    /// <summary>
    /// Tax agent found by FENROTOR TIN search; Flag is "1" on a found agent.
    /// </summary>
    public class ViewTaxAgentDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentUtin { get; set; }
        public string OrganizationName { get; set; }
        public string CorporateName { get; set; }
        public string CACNumber { get; set; }
        public string ChartedNumber { get; set; }
        public string OfficeAddress { get; set; }
        public string TaxOffice { get; set; }
        /// <summary>
        /// Nullable flags: null means the source gave no value, which is not the same as false.
        /// </summary>
        public bool? IsBelradorAgent { get; set; }
        public string PhoneNo { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public bool? IsActive { get; set; }
        public string Flag { get; set; }
    }
}
