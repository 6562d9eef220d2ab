/*
 * Requests TaxAgentDto rows, with the AllRecord flag inherited from PagedRequest.
 */
using Application.Dtos.TaxAgent;
using Application.Wrappers;
using Application.Requests;

namespace Application.Queries
{
    public class GetTaxAgentQuery : PagedRequest, IRequestWrapper<List<TaxAgentDto>>
    {
    }
}
