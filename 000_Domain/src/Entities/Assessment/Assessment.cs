namespace Domain.Entities.Assessment
{
    public class Assessment
    {
        public int AssessmentId { get; set; }
        public string MerchantCode { get; set; }
        public string AgentUtin { get; set; }
        public string PayerName { get; set; }
        public string AssessmentRefNo { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal BalBroughtForwards { get; set; }
        public decimal BalCarriedForwards { get; set; }
        public RevenueType RevenueType { get; set; }
    }
}
