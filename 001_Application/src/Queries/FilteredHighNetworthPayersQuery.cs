/*
 * Filters high-net-worth payers by merchant, MDA UTIN and optional date range, with optional
 * paging; it implements no request interface.
 */
namespace Application.Queries
{
    public class FilteredHighNetworthPayersQuery
    {
        public string MerchantCode { get; set; }
        public string MDAUTIN { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
    }
}
