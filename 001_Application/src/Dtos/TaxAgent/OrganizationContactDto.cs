/*
 * A contact linked to a tax agent by its reference number. It can describe either a person (title
 * and three name parts) or an organisation (Organizationname), together with mobile, email, BVN
 * and TIN.
 */
namespace Application.Dtos.TaxAgent
{
    public class OrganizationContactDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentIdType { get; set; }
        public string OrganizationContactCategory { get; set; }
        public string Title { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public string Surname { get; set; }
        public string Organizationname { get; set; }
        public string Mobilenumber { get; set; }
        public string Email { get; set; }
        public string Bvn { get; set; }
        public string Tin { get; set; }
    }
}
