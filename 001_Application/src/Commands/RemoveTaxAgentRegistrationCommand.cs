/*
 * Asks to remove a tax agent from a payer, keyed by the payer's UTIN and the agent's reference
 * number, with a reason given.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class RemoveTaxAgentRegistrationCommand : IRequestWrapper<MessageClass>
    {
        public string registerPayerUtin { get; set; }
        public string taxAgentReferenceNumber { get; set; }
        public string reasonForRemoval { get; set; }
    }
}
