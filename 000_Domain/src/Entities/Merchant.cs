namespace Domain.Entities
{
    public class Merchant
    {
        public int MerchantId { get; set; }
        public int AgencyRevenueId { get; set; }
    }
}
