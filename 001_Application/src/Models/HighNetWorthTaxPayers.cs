namespace Application.Models
{
    /// <summary>
    /// One high-net-worth payer row. mineCID is MineCIDs parsed as a number (0 when it is not
    /// numeric); MineCIDs keeps the raw text.
    /// </summary>
    public class HighNetWorthTaxPayers
    {
        public string PayerUtin { get; set; }
        public string PayerReferenceNumber { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string StateIndividualTIN { get; set; }
        public int mineCID { get; set; }
        public string MineCIDs { get; set; }
        public string DirectVendorBVN { get; set; }
        public string DirectVendorNIN { get; set; }
        public string Name { get; set; }
        public string PayerType { get; set; }
        public string PayerTypeDefinition { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string AltPhone { get; set; }
        public string Email { get; set; }
        public string PaymentRefNumber { get; set; }
        public DateTime? RegisteredOn { get; set; }
        public IEnumerable<object> allocations { get; set; }
    }
}
