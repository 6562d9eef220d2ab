/*
 * Holds the AppSettings section values as plain properties; nothing here validates or defaults
 * them, so a missing key leaves null, or 0 for the int members.
 */
namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Bound from the "AppSettings" configuration section. The *Connection members hold full SQL
    /// Server connection strings.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Read from AppSettings:DefaultConnection, a different key from
        /// ConnectionStrings:DefaultConnection, which is the one DapperService.GetAllAsync falls
        /// back to.
        /// </summary>
        public string DefaultConnection { get; set; }
        public string AlphaConnection { get; set; }
        public string AssessmentsConnection { get; set; }
        public string CMBSConnection { get; set; }
        public string DMPSLOGEVENTSConnection { get; set; }
        public string IcmaCollectionConnection { get; set; }
        public string PaymentNormalisationsConnection { get; set; }
        public string PaymentSettlementConnection { get; set; }
        public string TaxSmartSuiteNewConnection { get; set; }
        public string MerchantCode { get; set; }
        /// <summary>
        /// An int, unlike the string MerchantCode, so a non-numeric configured value makes binding
        /// throw.
        /// </summary>
        public int MerchantId { get; set; }
        public string ChannelCode { get; set; }
        public string TownId { get; set; }
        public string LgaId { get; set; }
        public string DefaultRevenueOfficeId { get; set; }
        public string FENROTORPortalUrl { get; set; }
        public string TaxSmartServiceBaseURL { get; set; }
        public string UtinValidationBaseUrl { get; set; }
        public string SelfServiceFrontendBaseUrl { get; set; }
        public string StateLogoUrl { get; set; }
        /// <summary>
        /// Website and ComplaintEmail feed the mail footer built in HelperUtilities, HTML-encoded,
        /// and each is left out when blank.
        /// </summary>
        public string Website { get; set; }
        public string ComplaintEmail { get; set; }
        /// <summary>
        /// Hours a verification e-mail link stays valid.
        /// </summary>
        public int EmailVerificationExpiryTime { get; set; }
    }
}
