namespace Domain.Entities
{
    public class Agency
    {
        public int AgencyId { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string AgencyTIN { get; set; }
        public string MerchantCode { get; set; }
        public AgencyType AgencyType { get; set; }
    }
}
