using Application.Models;
using Application.Wrappers;

namespace Application.Commands
{
    /// <summary>
    /// Carries the corporate payer request it is mapped to before registration.
    /// </summary>
    public class CreateCorporatePayerCommand : CorporatePayerRequest, IRequestWrapper<string>
    {
    }
}
