/*
 * Holds a count of high-net-worth payers next to a list of their detail rows.
 */
namespace Application.Models
{
    public class HighNetWorthTaxPayersCard
    {
        public int HighNetWorthPayersCount { get; set; }
        public List<HighNetWorthTaxPayers> TaxpayerDetails { get; set; }
    }
}
