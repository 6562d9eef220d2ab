/*
 * Parameterless request answered with a list of MappedPayerRecordDto.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetMappedPayerRecordQuery : IRequestWrapper<List<MappedPayerRecordDto>>
    {
    }
}
