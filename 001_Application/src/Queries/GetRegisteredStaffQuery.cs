/*
 * Requests the ViewTaxPayerDto rows of staff registered under agent TaxAgentUtin.
 */
using Application.Commands;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetRegisteredStaffQuery : IRequestWrapper<List<ViewTaxPayerDto>>
    {
        public string TaxAgentUtin { get; set; }
    }
}
