/*
 * Parameterless lookup request answered with a list of StateDto.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetStateListQuery : IRequestWrapper<List<StateDto>>
    {
    }
}
