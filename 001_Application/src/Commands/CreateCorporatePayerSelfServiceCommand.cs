using Application.Models;
using Application.Wrappers;

namespace Application.Commands
{
    /// <summary>
    /// Carries the agent parameters it is mapped to for the self-service registration path.
    /// </summary>
    public class CreateCorporatePayerSelfServiceCommand : RegisterAgentParameters, IRequestWrapper<string>
    {
    }
}
