namespace Domain.Entities
{
    public class TaxPayerOrganisation
    {
        public int TaxPayerOrganisationId { get; set; }
        public string Utin { get; set; }
        public string OrganisationName { get; set; }
        public string CACRegistrationNo { get; set; }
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
