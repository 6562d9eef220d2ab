namespace Domain.Entities
{
    public class AgencyMap
    {
        public int AgencyMapId { get; set; }
        public string AgencyCode { get; set; }
        public string MerchantCode { get; set; }
        public int? BusinessTypeId { get; set; }
    }
}
