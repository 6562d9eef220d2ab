namespace Domain.Entities
{
    public class HighNetWorthIndividual
    {
        public int HighNetWorthIndividualId { get; set; }
        public string Utin { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string IndentityNo { get; set; }
        public int? GenderId { get; set; }
        public int? OccupationId { get; set; }
        public int? MaritalStatusId { get; set; }
        public string MerchantCode { get; set; }
        public int? RevenueOfficeId { get; set; }
        public string RevenueOfficeName { get; set; }
        public string Email { get; set; }
        public string FenrotorTin { get; set; }
        public string TelephoneNo { get; set; }
        public int? StateId { get; set; }
        public int? TownId { get; set; }
        public int? LgaId { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
