namespace Application.Models
{
    /// <summary>
    /// One tax agent row of the external-party listing procedure.
    /// </summary>
    public class TaxAgentResult
    {
        public string TaxAgent { get; set; }
        public string TIN { get; set; }
        public string TARN { get; set; }
        public string StateID { get; set; }
        public string LgaId { get; set; }
        public string IsActive { get; set; }
    }
}
