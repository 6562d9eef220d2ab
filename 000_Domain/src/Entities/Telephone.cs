namespace Domain.Entities
{
    public class Telephone
    {
        public int TelephoneId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string PhoneNo1 { get; set; }
        public string PhoneNo2 { get; set; }
        public string PhoneNo3 { get; set; }
        public string IsPrimary { get; set; }
    }
}
