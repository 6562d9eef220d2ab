using Domain.Common;

namespace Domain.Entities
{
    public class TaxPayerTemp : AuditableEntity
    {
        public int TaxpayertempId { get; set; }
        public string TaxpayerNo { get; set; }
        public string TaxpayerName { get; set; }
        public string His_Utin { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public string PrincipalOfficerName { get; set; }
        public string Mid { get; set; }
        public string EmailAddress { get; set; }
        public string MobileNo { get; set; }
        public string OtherPhoneNo { get; set; }
        public string AlternatePhoneNo { get; set; }
        public string EmployeeFENROTORTin { get; set; }
        public int TaxpayerStatusCode { get; set; }
        public int TaxpayerTypeCode { get; set; }
        public string TaxpayerGradingCode { get; set; }
        public string PayerGroupCode { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string Zipcode { get; set; }
        public int LgaId { get; set; }
        public int StateId { get; set; }
        public int CountryId { get; set; }
        public int? CityOfResidence { get; set; }
        public int? CountryOfBirth { get; set; }
        public int? RevenueOfficeId { get; set; }
        public string RevenueOfficeName { get; set; }
        public string MerchantCode { get; set; }
        public string Branch { get; set; }
        public string ChannelCode { get; set; }
        public bool Isparent { get; set; }
        public bool IsattendentTo { get; set; }
        public bool Isprimary { get; set; }
        public bool IsRequestFlow { get; set; }
        public bool IsRequestFlow2 { get; set; }
        public bool ClassificationDefined { get; set; }
        public bool Isproccessed { get; set; }
        public int? BusinessTypeId { get; set; }
        public string BusinessTypeName { get; set; }
        public int? BusinessClassId { get; set; }
        public string BusinessClassName { get; set; }
        public int? OldBusinessTypeId { get; set; }
        public DateTime? Dateofbirth { get; set; }
        public string Nationality { get; set; }
        public string Stateoforigin { get; set; }
        public string Stateofresidence { get; set; }
        public string Marital_Status { get; set; }
        public string Occupationdesc { get; set; }
        public string Occupationcode { get; set; }
        public string Sectorcode { get; set; }
        public string Uscc { get; set; }
        public string Lgacode { get; set; }
        public string Statecode { get; set; }
        public string Countrycode { get; set; }
        public string Naics2017 { get; set; }
        public string Sex { get; set; }
        public string InlandRevCode { get; set; }
        public DateTime? Dateofincorporation { get; set; }
        public string Rccnno { get; set; }
        public string Salastatusdesc { get; set; }
        public string Doi { get; set; }
        public string Poi { get; set; }
        public string Lod { get; set; }
        public string Lop { get; set; }
        public string Des { get; set; }
        public string Vatnumber { get; set; }
        public string Icno { get; set; }
        public string Cacn { get; set; }
        public string Relationshipresponsibilitycode { get; set; }
        public string Relationshipresponsibilitydesc { get; set; }
        public string Relationshipauthorityno { get; set; }
    }
}
