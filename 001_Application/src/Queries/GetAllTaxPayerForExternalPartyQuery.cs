/*
 * Filters the external-party taxpayer listing by name, registration, request type and source,
 * status and a date range; the filters are strings or nullable, while PageNumber and PageSize are
 * plain ints that default to 0.
 */
using Application.Models;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAllTaxPayerForExternalPartyQuery : IRequestWrapper<TaxPayerResponse>
    {
        public string Name { get; set; }
        public string Registration { get; set; }
        public int? RequestType { get; set; }
        public int? RequestSource { get; set; }
        public int? Status { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
    }
}
