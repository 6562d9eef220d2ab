/*
 * Requests the TownDto rows of the LGA whose id is lgaId.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetTownListByLgaIdQuery : IRequestWrapper<List<TownDto>>
    {
        public int lgaId { get; set; }
    }
}
