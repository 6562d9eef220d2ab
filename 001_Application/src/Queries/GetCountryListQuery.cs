/*
 * Parameterless lookup request answered with a list of CountryDto.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetCountryListQuery : IRequestWrapper<List<CountryDto>>
    {
    }
}
