/*
 * Summarizes an assessment for a payer and agent: reference number, address, creation date, and a
 * total kept as decimal and text beside its record count.
 */
using System;

namespace Application.Dtos
{
    public class AssessmentDTO
    {
        public string? PayerName { get; set; }
        public string? AgentUtin { get; set; }
        public string? Address { get; set; }
        public string? AssessmentRefNo { get; set; }
        public string? TotalAmountString { get; set; }
        public decimal? TotalAmount { get; set; }
        public int RecordCount { get; set; }
        public DateTime? DateCreated { get; set; }
    }
}
