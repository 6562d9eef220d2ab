/*
 * Request to disapprove the taxpayer registration behind ContactEmail; its declared result is a
 * string.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class DisApproveTaxPayerRegistrationCommand : IRequestWrapper<string>
    {
        public string ContactEmail { get; set; }
    }
}
