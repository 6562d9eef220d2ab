/*
 * Parameterless lookup request answered with a list of RevenueOfficeDto.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetRevenueOfficeQuery : IRequestWrapper<List<RevenueOfficeDto>>
    {
    }
}
