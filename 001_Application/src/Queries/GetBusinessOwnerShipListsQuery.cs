/*
 * Parameterless lookup request answered with a list of BusinessOwnshipDto.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetBusinessOwnerShipListsQuery : IRequestWrapper<List<BusinessOwnshipDto>>
    {
    }
}
