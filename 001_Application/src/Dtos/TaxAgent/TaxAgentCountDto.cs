/*
 * Count of tax agents, given both as an int and as text.
 */
namespace Application.Dtos.TaxAgent
{
    public class TaxAgentCountDto
    {
        public int TaxAgentCount { get; set; }
        public string TotalNumber { get; set; }
    }
}
