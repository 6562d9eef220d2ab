/*
 * Validates STIN and answers with a StinValidationStatusDto instead of a bool.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class ValidateSTINNewQuery : IRequestWrapper<StinValidationStatusDto>
    {
        public string STIN { get; set; }
    }
}
