/*
 * Represents one collection payment row: amount, payment reference, and payment date as both
 * DateTime and preformatted text, plus the agent and payer it belongs to.
 */
using System;

namespace Application.Dtos
{
    public class CollectionReportDTO
    {
        public decimal? Amount { get; set; }

        public string? PaymentRefNumber { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string? PaymentDateFormated { get; set; }
        public string? TotalAmountString { get; set; }
        public string? AgentUtin { get; set; }
        public string? PayerName { get; set; }
        public string? PayerUtin { get; set; }
    }
}
