/*
 * Input for EmailServiceExtensions.SendMailAsync, which reads every property except FromEmail.
 */
namespace Infrastructure.Shared.Helpers
{
    public class MailRequest
    {
        public string FromEmail { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string ToEmail { get; set; }
        public string DisplayName { get; set; }
    }
}
