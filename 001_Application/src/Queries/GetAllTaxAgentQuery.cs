/*
 * Takes no parameters and answers with an IQueryable of TaxAllAgentDto.
 */
using Application.Dtos.TaxAgent;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAllTaxAgentQuery : IRequestWrapper<IQueryable<TaxAllAgentDto>>
    {
    }
}
