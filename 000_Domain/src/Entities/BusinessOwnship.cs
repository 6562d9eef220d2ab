namespace Domain.Entities
{
    public class BusinessOwnship
    {
        public int BusinessOwnshipID { get; set; }
        public string BusinessOwnshipName { get; set; }
        public string BusinessOwnshipDescription { get; set; }
        public string MerchantCode { get; set; }
        public bool? ActiveFlag { get; set; }
        public string CreatedBy { get; set; }
        public string LastUpdateId { get; set; }
        public DateTime? LastUpdateDate { get; set; }
    }
}
