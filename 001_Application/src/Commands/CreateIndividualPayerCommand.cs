using Application.Wrappers;

namespace Application.Commands
{
    public class CreateIndividualPayerCommand : IRequestWrapper<string>
    {
        public string ContactEmail { get; set; }
        public string PayerUtin { get; set; }
        public string FENROTORTin { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxPayerNo { get; set; }
        public string TaxpayerName { get; set; }
        public string TaxpayerTypeCode { get; set; }
        public string EmailAddress { get; set; }
        public string Telephone { get; set; }
        public string MerchantCode { get; set; }
        public string Mid { get; set; }
        public string BusinessLocation { get; set; }
        public string BusinessSector { get; set; }
        public string Zipcode { get; set; }
        public int? LgaId { get; set; }
        public int? StateId { get; set; }
        public int? CountryId { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string MaritalStatus { get; set; }
        public string Sex { get; set; }
        public string Icno { get; set; }
    }
}
