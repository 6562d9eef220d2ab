/*
 * Holds one agent's yearly transaction total, kept as a decimal and as text, plus its record
 * count.
 */
namespace Application.Dtos
{
    public class AgentTransactionDto
    {
        public decimal? TotalAmount { get; set; }
        public int RecordCount { get; set; }
        public string? TotalAmountString { get; set; }
        public string? AgentUtin { get; set; }
        public string? Year { get; set; }
    }
}
