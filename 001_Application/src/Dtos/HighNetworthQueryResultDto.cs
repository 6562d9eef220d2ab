/*
 * Projected payer row that holds identity, contact and payment reference fields, plus the creation
 * date, which is nullable.
 */
namespace Application.Dtos
{
    /// <summary>
    /// One row of GetCompliantHighNetWorthPayers; paymentFrequencySchedules is filled afterwards
    /// with the payer's instalment schedule.
    /// </summary>
    public class HighNetworthQueryResultDto
    {
        public string StateIndividualTIN { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerName { get; set; }
        public string PayerType { get; set; }
        public string PayerTypeDefinition { get; set; }
        public string mineCIDs { get; set; }
        public string DirectVendorBVN { get; set; }
        public string DirectVendorNIN { get; set; }
        public string Address { get; set; }
        public string PhoneNo { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string PaymentRefNumber { get; set; }
        public string MerchantCode { get; set; }
        public DateTime? Datecreated { get; set; }
        /// <summary>
        /// The element type is object, so no schedule shape is fixed here; until a schedule is
        /// assigned, the property keeps its default of null.
        /// </summary>
        public IEnumerable<object> paymentFrequencySchedules { get; set; }
    }
}
