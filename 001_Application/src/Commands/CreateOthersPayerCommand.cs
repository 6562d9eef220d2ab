using Application.Models;
using Application.Wrappers;

namespace Application.Commands
{
    /// <summary>
    /// Carries the others payer request it is mapped to before registration.
    /// </summary>
    public class CreateOthersPayerCommand : OthersPayerRequest, IRequestWrapper<string>
    {
    }
}
