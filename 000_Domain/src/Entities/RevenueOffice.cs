namespace Domain.Entities
{
    public class RevenueOffice
    {
        public int RevenueOfficeId { get; set; }
        public string RevenueOfficeCode { get; set; }
        public string RevenueOfficeName { get; set; }
        public string RevenueOfficeAddress { get; set; }
        public string RevenueOfficeTelephone { get; set; }
        public string RevenueOfficeEmailAddress { get; set; }
        public string OfficeGroupCode { get; set; }
        public string ContactAddress { get; set; }
        public string MerchantCode { get; set; }
        public string LastUpdateId { get; set; }
        public DateTime? LastUpdateDate { get; set; }
    }
}
