using Application.Wrappers;

namespace Application.Commands
{
    public class CreateTaxPayerIndividualCommand : IRequestWrapper<string>
    {
        public string UTIN { get; set; }
        public string Taxpayerno { get; set; }
        public string Taxpayername { get; set; }
        public string TaxpayerTypeCode { get; set; }
        public string TaxpayerGrading { get; set; }
        public string MerchantCode { get; set; }
        public string Mid { get; set; }
        public string Email { get; set; }
        public string Telephoneno { get; set; }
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
        public int? BusinessClassID { get; set; }
        public int? BusinessTypeID { get; set; }
        public int ReclassCode { get; set; }
        public bool ReclassStatus { get; set; }
        public string Title { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public int? GenderId { get; set; }
        public string YearOfBirth { get; set; }
        public int StateResidenceId { get; set; }
        public int LgaResidenceId { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhoneNo { get; set; }
        public string ContactTin { get; set; }
        public string ContactAddress { get; set; }
        public string PlatFormCode { get; set; }
    }
}
