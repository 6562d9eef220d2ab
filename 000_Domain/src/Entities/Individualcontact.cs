namespace Domain.Entities
{
    public class Individualcontact
    {
        public int IndividualcontactId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int? AddressID { get; set; }
    }
}
