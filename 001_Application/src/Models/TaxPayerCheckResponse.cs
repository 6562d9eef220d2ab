namespace Application.Models
{
    /// <summary>
    /// Result of a taxpayer lookup by email or phone number.
    /// </summary>
    public class TaxPayerCheckResponse
    {
        public int Status { get; set; }
        public TaxPayerDetails Data { get; set; }
        public TaxPayerDetails RecordFoundWithEmail { get; set; }
        public TaxPayerDetails RecordFoundWithPhoneNo { get; set; }
    }
}
