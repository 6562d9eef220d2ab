using System.ComponentModel.DataAnnotations;

namespace Domain.Entities
{
    public class Taxpayer
    {
        [Key]
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public string LastName { get; set; }
        public string OrganizationName { get; set; }
        public string Email { get; set; }
        public string MobileLine { get; set; }
        public string FENROTORTin { get; set; }
        public string MerchantCode { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentTin { get; set; }
        public int? RevenueOfficeId { get; set; }
        public int? TaxOfficeId { get; set; }
        public int TaxpayerStatusCode { get; set; }
        public int TaxpayertypeCode { get; set; }
        public int TaxPayerTypeID { get; set; }
        public int? BusinessTypeId { get; set; }
        public int? BusinessOwnshipId { get; set; }
        public string ChannelCode { get; set; }
        public string Utin { get; set; }
        public string UIN { get; set; }
        public string Rin { get; set; }
        public string Tin { get; set; }
        public string Nin { get; set; }
        public string ParentUtin { get; set; }
        public string ParentRin { get; set; }
        public string ParentTin { get; set; }
        public string CorporateName { get; set; }
        public string ContactName { get; set; }
        public string PhoneNo { get; set; }
        public string PhoneNumber1 { get; set; }
        public string LocationAddress { get; set; }
        public string BranchState { get; set; }
        public string HeadOfficeState { get; set; }
        public string LocalGovernmentHeadOffice { get; set; }
        public string LocalGovernmentBranch { get; set; }
        public int? StateId { get; set; }
        public int? LgaId { get; set; }
        public int? GenderId { get; set; }
        public DateTime? Dob { get; set; }
        public string AgencyMerchantCode { get; set; }
        public int? AssessmentMethodId { get; set; }
        public string MetaData { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string Department { get; set; }
        public string UserName { get; set; }
        public string Designation { get; set; }
        public bool IsprofilingReview { get; set; }
        public string OldChangeCode { get; set; }
        public string NewChangeCode { get; set; }
        public DateTime? LastChangeDate { get; set; }
        public bool IsPayerGroup { get; set; }
        public string PayerGroupCode { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string StaffNumber { get; set; }
        public string TinSource { get; set; }
        public string WebConfigKey { get; set; }
        public bool IsProfessional { get; set; }
        public bool IsDownloadedToPDMS { get; set; }
        public bool Isparent { get; set; }
        public bool IsAttendentTo { get; set; }
        public bool IsPrimary { get; set; }
        public bool Isrequestflow { get; set; }
        public bool Isrequestflow2 { get; set; }
        public int? AdditionEmployerAddressId { get; set; }
        public int? AdditionEmployerDistrictId { get; set; }
        public int? AdditionEmployerLgaid { get; set; }
        public int? AdditionEmployerStreetId { get; set; }
        public int? AdditionEmployerTownId { get; set; }
        public int? CountryResidenceId { get; set; }
        public int? StateResidenceId { get; set; }
        public int? LgaResidenceId { get; set; }
        public string ResidentialAddress { get; set; }
        public bool IsEmailVerified { get; set; }
        public DateTime? VerificationEmailSentDate { get; set; }
        public DateTime? EmailVerifiedDate { get; set; }
    }
}
