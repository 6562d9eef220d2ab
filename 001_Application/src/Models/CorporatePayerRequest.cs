/*
 * Request model for corporate payer and agent registration. It is filled from
 * CreateCorporatePayerCommand and mapped by name to TaxAgent, and to Taxpayer, which also takes
 * OrganizationName from CompanyName and MobileLine from ContactPhoneNo.
 */
namespace Application.Models
{
    public class CorporatePayerRequest
    {
        public string PayerId { get; set; }
        public string PayerUtin { get; set; }
        public string Utin { get; set; }
        public string TaxAgentTin { get; set; }
        public string SuperTaxAgentUtin { get; set; }
        public string FENROTORTin { get; set; }
        /// <summary>
        /// CompanyName has no same-named target on Taxpayer, so only the explicit map in
        /// MappingProfile carries it across.
        /// </summary>
        public string CompanyName { get; set; }
        public string CACRegNumber { get; set; }
        public DateTime? CACRegDate { get; set; }
        public string CompanyAddress { get; set; }
        /// <summary>
        /// CompanyEmail, Email, EmailAddress, ContactEmail and ContactPersonEmail are five
        /// independent fields; a mapping fills only the target members whose names match.
        /// </summary>
        public string CompanyEmail { get; set; }
        public string Email { get; set; }
        public string EmailAddress { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPersonEmail { get; set; }
        public string ContactName { get; set; }
        public string ContactPhoneNo { get; set; }
        public string Designation { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public string BusinessOwnership { get; set; }
        /// <summary>
        /// The ids are nullable, so an id that is not supplied stays null instead of 0.
        /// </summary>
        public int? BusinessOwnshipID { get; set; }
        public int? BusinessTypeId { get; set; }
        public int? RevenueOfficeId { get; set; }
        public int? LgaId { get; set; }
        public int? OperationalTownId { get; set; }
        public string RegistrationType { get; set; }
        public string DocumentRefNumber { get; set; }
        public string PlatFormCode { get; set; }
        public string ChannelCode { get; set; }
        /// <summary>
        /// TransactionOtp and TransactionOtpCode are separate strings;
        /// IOtpService.GetTransactionOtpAsync looks up a TransactionOtp by a code string.
        /// </summary>
        public string TransactionOtp { get; set; }
        public string TransactionOtpCode { get; set; }
    }
}
