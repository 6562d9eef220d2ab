namespace Domain.Entities
{
    public class PaymentAccount
    {
        public int PaymentAccountId { get; set; }
        public string MerchantCode { get; set; }
        public bool? IsActive { get; set; }
        public string CreatedBy { get; set; }
        public Merchant Merchant { get; set; }
    }
}
