/*
 * Flattens a payer or agent record into one shape: identifiers, agency, business classification,
 * location, contact, registration type, revenue office, and primary and parent flags.
 */
using System;

namespace Application.Dtos
{
    public class PayerDto
    {
        public string MerchantCode { get; set; }
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
        public string Address { get; set; }
        public string AgencyName { get; set; }
        public string AgencyCode { get; set; }
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// Most numeric ids here are int?, so an absent id stays null; BusinessClassId is int? here
        /// but long in TaxAgents, so copying it needs a conversion.
        /// </summary>
        public int? BusinessTypeID { get; set; }
        public string BusinessTypeName { get; set; }

        public int? BusinessClassId { get; set; }
        public string BusinessClassName { get; set; }
        public int? BusinessOwnshipId { get; set; }
        public int? LgaId { get; set; }
        public string LgaName { get; set; }
        public string Email { get; set; }
        public string FENROTORTin { get; set; }
        public string TelephoneNumber { get; set; }
        public int? StateId { get; set; }
        public int? TownID { get; set; }
        public string PayerType { get; set; }
        /// <summary>
        /// IsPramary and IsParent are bool?, giving three states: true, false and not set.
        /// </summary>
        public bool? IsPramary { get; set; }
        public bool? IsParent { get; set; }
        public string StaffNumber { get; set; }
        public string CACNumber { get; set; }
        public string RegTypeCode { get; set; }
        public int? RevenueOfficeID { get; set; }
        public string RevenueOfficeName { get; set; }
        public DateTime? DateCreated { get; set; }

        public string TaxAgentReferenceNumber { get; set; }

        public string ContactName { get; set; }

        /// <summary>
        /// PhoneNo and ContactName are separate from TelephoneNumber and PayerName; nothing here
        /// fills one from the other.
        /// </summary>
        public string PhoneNo { get; set; }





    }
}
