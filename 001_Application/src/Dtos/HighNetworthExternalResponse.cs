/*
 * Describes one high net worth taxpayer record. It holds identifiers, the minimum income the
 * record is set at and a proposed replacement, a validity flag and creation audit fields. An
 * unflag request is tracked in two stages, request and approval, each with who and when.
 */
using System;

namespace Application.Dtos
{
    public class HighNetworthExternalResponse
    {
        public int HighNetWorthId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string TaxPayerUtin { get; set; }
        public string TaxPayerName { get; set; }
        public decimal MinimumIncome { get; set; }
        public bool IsValid { get; set; }
        public DateTime DateCreated { get; set; }
        public string CreateBy { get; set; }
        public decimal? ProposedMinimumIncome { get; set; }

        public bool? UnFlaggedRequest { get; set; }
        public string? UnFlaggedRequestBy { get; set; }
        public DateTime? UnFlaggedRequestDate { get; set; }

        public string? UnFlaggedRequestApprovedBy { get; set; }
        public DateTime? UnFlaggedRequestApprovedDate { get; set; }
        public bool? IsUnFlaggedApproved { get; set; }
        public string TaxpayerId { get; set; }
    }
}
