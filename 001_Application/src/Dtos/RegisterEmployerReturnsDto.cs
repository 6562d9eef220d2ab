/*
 * Carries the fields for registering an employer as a tax agent: organisation, registration,
 * contact person, address, location, revenue office and status.
 */
using System;

namespace Application.Dtos
{
    public class RegisterEmployerReturnsDto
    {

        public string TaxAgentReferenceNumber { get; set; }

        public string OrganizationName { get; set; }

        public string TaxAgentTIN { get; set; }

        public string RegistrationNumber { get; set; }

        public DateTime? RegistrationDate { get; set; }

        public int? BusinessTypeID { get; set; }

        public string MerchantCode { get; set; }

        public string Email { get; set; }

        public int? BusinessOwnshipID { get; set; }

        public string ChannelCode { get; set; }

        public string RegTypeCode { get; set; }

        public string AppName { get; set; }

        public string CreatedBy { get; set; }

        public bool? IsPramary { get; set; }

        public string Phone { get; set; }

        public string Name { get; set; }
        public string Address1 { get; set; }

        public string PostalAddress { get; set; }

        /// <summary>
        /// LgaId and AddressID are non-nullable ints, so unset values read as 0; the other ids,
        /// IsPramary and IsActive are nullable, so null means not supplied.
        /// </summary>
        public int LgaId { get; set; }

        public int? RevenueOfficeID { get; set; }

        public int AddressID { get; set; }

        public DateTime? CACRegDate { get; set; }

        public string Designation { get; set; }

        public string Abbrev { get; set; }

        public string BranchName { get; set; }

        public bool? IsActive { get; set; }

        public int? TownID { get; set; }

        /// <summary>
        /// Separate from RevenueOfficeID; nothing here links the two.
        /// </summary>
        public int? NearestTaxOfficeId { get; set; }

        public string FENROTORTin { get; set; }




    }
}
