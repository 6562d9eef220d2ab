/*
 * Tax agent view mapped from TaxAgent. TaxAgentUtin is filled from TaxAgent.TaxAgentTin, and every
 * other property is matched by name under AutoMapper's rules.
 */
namespace Application.Dtos.TaxAgent
{
    public class TaxAgentDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentUtin { get; set; }
        public string ParentTaxAgentTin { get; set; }
        public string OrganizationName { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public DateTime? DateCreated { get; set; }
        public string Phone { get; set; }
        public string AltPhone { get; set; }
        public string LandLine { get; set; }
        public string MobileLine { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string AdditionalAddress { get; set; }
        public string City { get; set; }
        /// <summary>
        /// LgaName, BusinessTypeName, BusinessClassName and RevenueOfficeName are filled only when
        /// TaxAgent exposes a member with the same name or a path that AutoMapper can flatten to
        /// it; otherwise they stay null.
        /// </summary>
        public string LgaName { get; set; }
        public string BusinessTypeName { get; set; }
        public string BusinessClassName { get; set; }
        public string RevenueOfficeName { get; set; }
        /// <summary>
        /// IsParent and IsActive are nullable, so null means the value was not mapped, which is not
        /// the same as false.
        /// </summary>
        public bool? IsParent { get; set; }
        public bool? IsActive { get; set; }
        public string ContactPersonName { get; set; }
        public string ContactPersonDesignation { get; set; }
        public string ContactPersonEmail { get; set; }
    }
}
