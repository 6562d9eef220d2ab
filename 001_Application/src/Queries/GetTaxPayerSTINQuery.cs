/*
 * Requests the STIN string of the taxpayer with the given Email.
 */
using Application.Wrappers;

namespace Application.Queries
{
    public class GetTaxPayerSTINQuery : IRequestWrapper<string>
    {
        public string Email { get; set; }
    }
}
