/*
 * Validates STIN and answers with a bool inside the Response envelope.
 */
using Application.Wrappers;

namespace Application.Queries
{
    public class ValidateSTINQuery : IRequestWrapper<bool>
    {
        public string STIN { get; set; }
    }
}
