/*
 * Parameterless request answered with Gender domain entities directly, not DTOs.
 */
using Application.Wrappers;
using Domain.Entities;

namespace Application.Queries
{
    public class GetGenderListQuery : IRequestWrapper<List<Gender>>
    {
    }
}
