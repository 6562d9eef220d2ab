/*
 * Holds a payer's annual return for one year, with gross income and tax payable each kept as a
 * nullable decimal and as text, linked to an agent.
 */
namespace Application.Dtos
{
    public class AnnualReturnDto
    {
        public decimal? GrossIncome { get; set; }
        public decimal? TaxPayable { get; set; }
        public string? Year { get; set; }
        public string? GrossIncomeFormated { get; set; }
        public string? TaxPayableString { get; set; }
        public string? AgentUtin { get; set; }
        public string? PayerName { get; set; }
        public string? PayerUtin  { get; set; }


    }
}
