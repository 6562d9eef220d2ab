/*
 * Parameterless lookup request answered with a list of BusinessTypeDto.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetBusinessTypeListsQuery : IRequestWrapper<List<BusinessTypeDto>>
    {
    }
}
