using System.Threading.Tasks;
using Application.Dtos;
using Application.Interfaces;

namespace Infrastructure.Shared.Helpers
{
    public static class EmailServiceExtensions
    {
        /// <summary>
        /// Sends a MailRequest through the e-mail service as an HTML mail to ToEmail under
        /// DisplayName. The sender is the configured MailSettings sender (MessageDto carries none),
        /// so FromEmail is not used. True when the mail was handed to the server.
        /// </summary>
        public static Task<bool> SendMailAsync(this IEmailService emailService, MailRequest request)
        {
            var message = new MessageDto(new[] { request.ToEmail }, request.Subject, request.Body, null);
            message.To[0].Name = request.DisplayName;

            return emailService.SendEmailWithFeedbackResponseAsync(message);
        }
    }
}
