/*
 * Requests registration request rows for agent TaxAgentTIN at WorkFlowRiskRegisterId, an int that
 * defaults to 0.
 */
using Application.Dtos.TaxAgent;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetTaxAgentRegistrationQuery : IRequestWrapper<List<TaxAgentRegistrationRequestDto>>
    {
        public string TaxAgentTIN { get; set; }
        public int WorkFlowRiskRegisterId { get; set; }
    }
}
