namespace Application.Models
{
    /// <summary>
    /// One taxpayer row of the external-party listing procedure.
    /// </summary>
    public class TaxPayerResult
    {
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string TaxpayerName { get; set; }
        public string PayerUTIN { get; set; }
        public string StateID { get; set; }
        public string LgaId { get; set; }
        public string IsActive { get; set; }
    }
}
