/*
 * Describes one tax agent: reference number, organization, TIN, registration number and date,
 * merchant code, contact lines, email, city, branch and channel, plus nullable revenue office and
 * ownership ids.
 */
namespace Application.Models
{
    public class TaxAgentDetails
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string OrganizationName { get; set; }
        public string TaxAgentTIN { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string MerchantCode { get; set; }
        public string LandLine { get; set; }
        public string MobileLine { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Both dates are nullable, so a missing date stays null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? Datecreated { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string City { get; set; }
        public int? RevenueOfficeID { get; set; }
        public int? BusinessOwnshipID { get; set; }
        public string BranchName { get; set; }
        public string ChannelCode { get; set; }
    }
}
