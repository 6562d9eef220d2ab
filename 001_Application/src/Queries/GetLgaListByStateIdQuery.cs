/*
 * Requests the LgaDto rows of the state whose id is StateId.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetLgaListByStateIdQuery : IRequestWrapper<List<LgaDto>>
    {
        public int StateId { get; set; }
    }
}
