/*
 * Presents one payer for display, deriving a full name, a payer category and an incomplete-contact
 * flag from the stored fields.
 */
using System;

namespace Application.Dtos
{
    public class PayerInfoDto
    {
        public string CourtesyTitle { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public string PayerName { get; set; }
        /// <summary>
        /// Uses PayerName when it is non-empty; otherwise joins title, surname, first and other
        /// names with spaces, with nulls becoming empty. Example: PayerName "", Surname "Doe",
        /// FirstName "Jan" gives " Doe Jan ".
        /// </summary>
        public string FullPayerName => !string.IsNullOrEmpty(PayerName) ? PayerName : CourtesyTitle + " " + Surname + " " + FirstName + " " + OtherName;

        public string UTIN { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string ContactPersonEmail { get; set; }
        public string TelephoneNumber { get; set; }
        public string MerchantCode { get; set; }
        public int LgaId { get; set; }
        public int StateId { get; set; }
        public string LgaName { get; set; }
        public string PayerType { get; set; }
        public string StaffNumber { get; set; }
        public string CACNumber { get; set; }
        public string RegTypeCode { get; set; }
        /// <summary>
        /// A string here, while PayerDto and others hold RevenueOfficeID as int?, so copying
        /// between them needs a conversion.
        /// </summary>
        public string RevenueOfficeID { get; set; }
        public string RevenueOfficeName { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Same mapping as AgentInfoDto.PayerCategory: exact "DA" or "PA" gives Individual, "AG"
        /// gives Co-operate, and anything else gives Others.
        /// </summary>
        public string PayerCategory => RegTypeCode == "DA" || RegTypeCode == "PA" ? "Individual Payer" : RegTypeCode == "AG" ? "Co-operate Payer" : "Others Payer";
        public DateTime? DateofBirth { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxPayerReferenceNumber { get; set; }

        public string FENROTORTin { get; set; }

        public string ContactName { get; set; }
        public bool? IsPramary { get; set; }
        public bool? IsParent { get; set; }
        public int? BusinessTypeId { get; set; }
        public int? BusinessOwnshipId { get; set; }
        public int? TownID { get; set; }

        /// <summary>
        /// True when Email, TelephoneNumber or Address is null or empty; a whitespace-only value
        /// counts as present, and ContactPersonEmail does not stand in for Email.
        /// </summary>
        public bool IncompleteInfo
        {
            get
            {
                if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(TelephoneNumber) || string.IsNullOrEmpty(Address))
                {
                    return true;
                }
                return false;

            }
        }
    }
}
