/*
 * Holds the details for registering a non-individual payer: names, tax identifiers, location,
 * business type and ownership, contact, creator, app name and CAC date.
 */
using System;

namespace Application.Dtos
{
    public class OthersPayerDto
    {
        public string PayerName { get; set; }

        public string CACAbrevName { get; set; }

        public string TaxAgentTIN { get; set; }

        public string TaxAgentReferenceNumber { get; set; }

        /// <summary>
        /// LgaId, StateId, BusinessTypeId and BusinessOwnshipID are non-nullable ints, so an unset
        /// value reads as 0 rather than null.
        /// </summary>
        public int LgaId { get; set; }

        public int StateId { get; set; }

        public string Address { get; set; }

        public int BusinessTypeId { get; set; }

        public int BusinessOwnshipID { get; set; }

        public string City { get; set; }

        public string RegistrationNumber { get; set; }

        public string PhoneNumber { get; set; }

        public string ContactName { get; set; }

        public string Email { get; set; }

        public string CreatedBy { get; set; }

        public string MerchantCode { get; set; }

        public string JTBTIN { get; set; }

        public DateTime DateCreated { get; set; }

        public string AppName { get; set; }

        public string STIN { get; set; }

        public string BranchName { get; set; }

        /// <summary>
        /// Nullable while DateCreated is not, so a missing CAC date stays null but a missing
        /// creation date reads as DateTime.MinValue.
        /// </summary>
        public DateTime? CACRegDate { get; set; }
        public string Salution { get; set; }


    }
}
