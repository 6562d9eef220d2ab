/*
 * Request to disapprove the tax agent registration numbered AdhocRegID; its declared result is a
 * MessageClass.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class DisapproveTaxAgentRegistrationCommand : IRequestWrapper<MessageClass>
    {
        public int AdhocRegID { get; set; }
    }
}
