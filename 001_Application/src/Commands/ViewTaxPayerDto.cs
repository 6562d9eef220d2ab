/*
 * Flat payer record returned by SearchPayerRecordCommand. It holds individual fields (names, date
 * of birth, sex, marital status) next to corporate ones (corporate name, incorporation date,
 * registration numbers), and the class does not say which set a given record fills.
 */
namespace Application.Commands
{
    public class ViewTaxPayerDto
    {
        /// <summary>
        /// His_Utin, Tin and PayerTIN are three separate properties, and nothing in this class
        /// keeps them equal or fills one from another.
        /// </summary>
        public string His_Utin { get; set; }
        public string Tin { get; set; }
        public string PayerTIN { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string Taxpayername { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string OtherNames { get; set; }
        public string CorporateName { get; set; }
        public string MerchantCode { get; set; }
        public string Branch { get; set; }
        public string BranchState { get; set; }
        public string HeadOfficeState { get; set; }
        public string LocalGovernmentHeadOffice { get; set; }
        public string LocalGovernmentBranch { get; set; }
        public string CompanyLocalGovernmentOfOperation { get; set; }
        public string CompanyLocalGovernmentOfOperationCode { get; set; }
        public string EmployeeRegNumber { get; set; }
        /// <summary>
        /// Email and EmailAddress are independent, as are PhoneNo, MobileNo and Telephoneno, so a
        /// reader has to check each one and not expect a single field to be set.
        /// </summary>
        public string Email { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNo { get; set; }
        public string MobileNo { get; set; }
        public string Telephoneno { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        /// <summary>
        /// The three DateTime fields and Icno are nullable, so a value that is not known arrives as
        /// null and never as DateTime.MinValue or 0.
        /// </summary>
        public DateTime? Dateofbirth { get; set; }
        public string Sex { get; set; }
        public string Marital_Status { get; set; }
        public string Nationality { get; set; }
        public string Stateoforigin { get; set; }
        public string Stateofresidence { get; set; }
        public string Statecode { get; set; }
        public string Lgacode { get; set; }
        public string Countrycode { get; set; }
        public string Occupationcode { get; set; }
        public string Occupationdesc { get; set; }
        public string Sectorcode { get; set; }
        public string Naics2017 { get; set; }
        public string Uscc { get; set; }
        public string InlandRevCode { get; set; }
        public DateTime? Dateofincorporation { get; set; }
        public string Rccnno { get; set; }
        public string Cacn { get; set; }
        public string Salastatusdesc { get; set; }
        public DateTime? Doi { get; set; }
        public string Poi { get; set; }
        public string Des { get; set; }
        public string Vatnumber { get; set; }
        public long? Icno { get; set; }
        public string Relationshipresponsibilitycode { get; set; }
        public string Relationshipresponsibilitydesc { get; set; }
        public string Relationshipauthorityno { get; set; }
    }
}
