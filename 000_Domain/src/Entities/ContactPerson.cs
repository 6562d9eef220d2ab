using Domain.Common;

namespace Domain.Entities
{
    public class ContactPerson
    {
        public int ContactPersonID { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentTin { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string AltPhone { get; set; }
        public string MobileNo { get; set; }
        public string Telephone { get; set; }
        public Lookup IndividualCategory { get; set; }
        public string RegistrationTypeCode { get; set; }
        public bool IsProfessional { get; set; }
    }
}
