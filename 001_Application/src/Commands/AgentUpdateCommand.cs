using Application.Wrappers;

namespace Application.Commands
{
    public class AgentUpdateCommand : IRequestWrapper<string>
    {
        public string UTIN { get; set; }
        public string CACRegistrationNo { get; set; }
        public string OrganizationName { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime? DateOfRegistration { get; set; }
        public string TIN { get; set; }
        public string AgentEmail { get; set; }
        public string SurName { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public string PhoneNo { get; set; }
        public string ForeignNo { get; set; }
        public string IntNo { get; set; }
        public int? StateId { get; set; }
        public int? LgaId { get; set; }
        public int? TownId { get; set; }
        public int? CountryId { get; set; }
        public string OtherTin { get; set; }
        public string FinalUTIN { get; set; }
        public string LandLine { get; set; }
        public string Director1 { get; set; }
        public string Director2 { get; set; }
        public int? RevenueOfficeID { get; set; }
    }
}
