/*
 * Holds one agent or payer's identity, contact, location and revenue-office details as settable
 * properties, and derives a display category from the registration type code.
 */
using System;

namespace Application.Dtos
{
    public class AgentInfoDto
    {
        public string PayerName { get; set; }
        public string UTIN { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string TelephoneNumber { get; set; }
        public string MerchantCode { get; set; }
        public int LgaId { get; set; }
        public string LgaName { get; set; }
        public string PayerType { get; set; }
        public string StaffNumber { get; set; }
        public string CACNumber { get; set; }
        public string RegTypeCode { get; set; }
        public string RevenueOfficeID { get; set; }
        public string RevenueOfficeName { get; set; }
        public DateTime DateCreated { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string FENROTORTin { get; set; }
        /// <summary>
        /// Matches RegTypeCode exactly and case-sensitively: "DA" or "PA" gives "Individual Payer",
        /// "AG" gives "Co-operate Payer", and anything else, including null or "da", gives "Others
        /// Payer".
        /// </summary>
        public string PayerCategory => RegTypeCode == "DA" || RegTypeCode == "PA" ? "Individual Payer" : RegTypeCode == "AG" ? "Co-operate Payer" : "Others Payer";
    }
}
