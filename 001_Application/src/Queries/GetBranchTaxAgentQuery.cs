/*
 * Parameterless request for branch tax agents, answered as a TaxAgentDto list.
 */
using Application.Dtos.TaxAgent;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetBranchTaxAgentQuery : IRequestWrapper<List<TaxAgentDto>>
    {
    }
}
