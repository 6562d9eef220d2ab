/*
 * Requests a TaxAgentCountDto for the tax agent whose TIN is TaxAgentTIN.
 */
using Application.Dtos.TaxAgent;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetTaxAgentByTaxAgentTINQuery : IRequestWrapper<TaxAgentCountDto>
    {
        public string TaxAgentTIN { get; set; }
    }
}
