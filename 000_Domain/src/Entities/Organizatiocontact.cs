namespace Domain.Entities
{
    public class Organizatiocontact
    {
        public int OrganizatiocontactId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public int? AddressID { get; set; }
        public string TaxAgentIdType { get; set; }
        public int? OrganizationContactCategory { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string OrganizationName { get; set; }
        public string MobileNumber { get; set; }
        public string Email { get; set; }
        public string Bvn { get; set; }
        public string Tin { get; set; }
    }
}
