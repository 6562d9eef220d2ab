namespace Application.Models
{
    /// <summary>
    /// One page of compliant payers, with the number of compliant payers matched.
    /// </summary>
    public class CompliantTaxPayersCard
    {
        public List<TaxPayerDetails> TaxpayerDetails { get; set; }
        public int CompliantPayersCount { get; set; }
        public long FileSizeKiloBytes { get; set; }
    }
}
