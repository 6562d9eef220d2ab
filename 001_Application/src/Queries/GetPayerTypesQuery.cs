/*
 * Parameterless lookup request answered with a list of PayerTypesDto.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetPayerTypesQuery : IRequestWrapper<List<PayerTypesDto>>
    {
    }
}
