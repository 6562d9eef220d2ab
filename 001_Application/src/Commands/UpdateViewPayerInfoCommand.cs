/*
 * Updates the phone and email shown for the payer with PayerUtin; PayerType is free text here, not
 * the PayerType enum.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class UpdateViewPayerInfoCommand : IRequestWrapper<MessageClass>
    {
        public string PayerType { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public string PayerUtin { get; set; }
    }
}
