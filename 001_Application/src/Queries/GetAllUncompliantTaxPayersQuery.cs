/*
 * Requests uncompliant payers for a tax agent reference and merchant, with PayerType codes and
 * optional page and page size, answered as TaxPayerDetails.
 */
using Application.Models;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAllUncompliantTaxPayersQuery : IRequestWrapper<List<TaxPayerDetails>>
    {
        public string TaxAgentRefNumber { get; set; }
        public string MerchantCode { get; set; }
        public string[] PayerType { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
    }
}
