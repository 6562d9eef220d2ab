/*
 * Answer of both taxpayer listing queries: TaxPayerResult rows plus TotalCount.
 */
namespace Application.Models
{
    public class TaxPayerResponse
    {
        public List<TaxPayerResult> results { get; set; }
        public int TotalCount { get; set; }
    }
}
