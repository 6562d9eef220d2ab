/*
 * Answer of both tax agent listing queries: TaxAgentResult rows plus TotalCount.
 */
namespace Application.Models
{
    public class TaxAgentResponse
    {
        public List<TaxAgentResult> result { get; set; }
        public int TotalCount { get; set; }
    }
}
