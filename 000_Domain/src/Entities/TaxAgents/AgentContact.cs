namespace Domain.Entities.TaxAgents
{
    public class AgentContact
    {
        public int AgentContactId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string Name { get; set; }
        public string SurName { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string MobilePhone { get; set; }
        public string ForeignPhone { get; set; }
        public string InternationalPhone { get; set; }
        public int? StateId { get; set; }
        public int? LGAId { get; set; }
        public int? TownId { get; set; }
        public int? CountryId { get; set; }
    }
}
