/*
 * Parameterless request answered with an IQueryable of ViewTaxAgentDto.
 */
using Application.Dtos.TaxAgent;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetTaxAgentFromRegistrationQuery : IRequestWrapper<IQueryable<ViewTaxAgentDto>>
    {
    }
}
