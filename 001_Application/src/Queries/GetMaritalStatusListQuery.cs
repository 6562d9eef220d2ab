/*
 * Parameterless request answered with MaritalStatus domain entities directly, not DTOs.
 */
using Application.Wrappers;
using Domain.Entities;

namespace Application.Queries
{
    public class GetMaritalStatusListQuery : IRequestWrapper<List<MaritalStatus>>
    {
    }
}
