/*
 * Requests PDMS tax agent rows for MerchantCode, with grid paging and search in requestModel and a
 * backlog flag.
 */
using Application.Models;
using Application.Wrappers;
using Application.Requests;

namespace Application.Queries
{
    public class GetAllTaxAgentForPDMSQuery : IRequestWrapper<TaxAgentResponse>
    {
        public bool IncludeBackLog { get; set; }
        public string MerchantCode { get; set; }
        public PagedSearchRequest requestModel { get; set; }
    }
}
