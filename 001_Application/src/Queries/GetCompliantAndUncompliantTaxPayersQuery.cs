/*
 * Requests an EmployeeDashboardCardResponseDto for an agent reference and merchant, with PayerType
 * codes, creator and optional paging; MDAUTIN here is a nullable int, unlike the string in
 * FilteredHighNetworthPayersQuery.
 */
using Application.Models;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetCompliantAndUncompliantTaxPayersQuery : IRequestWrapper<EmployeeDashboardCardResponseDto>
    {
        public string TaxAgentRefNumber { get; set; }
        public string MerchantCode { get; set; }
        public string CreatedBy { get; set; }
        public string[] PayerType { get; set; }
        public int? MDAUTIN { get; set; }
        public int? Page { get; set; }
        public int? PageSize { get; set; }
    }
}
