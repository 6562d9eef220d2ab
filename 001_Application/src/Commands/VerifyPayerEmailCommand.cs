/*
 * Marks the email of the payer with PayerUtin as verified.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class VerifyPayerEmailCommand : IRequestWrapper<string>
    {
        public string PayerUtin { get; set; }
    }
}
