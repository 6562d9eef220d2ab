/*
 * Sends mail over SMTP with MailKit. Each send builds a MimeMessage from the DTO, with the
 * configured sender, the DTO's recipients and subject, and attachments copied into memory. It then
 * opens a fresh connection, sends and disconnects. SendEmailWithFeedbackResponseAsync wraps the
 * throwing SendEmailAsync and turns any failure into a logged false.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Application.Dtos;
using Application.Interfaces;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MimeKit;

namespace Infrastructure.Shared.Services
{
    /// <summary>
    /// Sends MessageDto mails over SMTP with the host, port and sender of the "MailSettings"
    /// section. The content is sent as the HTML body.
    /// </summary>
    public class EmailService : IEmailService
    {
        private readonly MailSettings _mailSettings;
        private readonly ILogger<EmailService> _logger;

        public EmailService(IConfiguration configuration, ILogger<EmailService> logger)
        {
            // Get returns null when the MailSettings section is absent; then every send throws on
            // reading the settings, and the feedback variant returns false.
            _mailSettings = configuration.GetSection("MailSettings").Get<MailSettings>();
            _logger = logger;
        }

        /// <summary>
        /// Throws when the message cannot be built or the SMTP exchange fails.
        /// </summary>
        public async Task SendEmailAsync(MessageDto messageDto)
        {
            var mimeMessage = await CreateMimeMessageAsync(messageDto).ConfigureAwait(false);

            using var client = new SmtpClient();
            // Auto lets MailKit use TLS on connect for port 465, and STARTTLS on other ports when
            // the server offers it. The connect sits outside the try, so a failed connect skips
            // the disconnect.
            await client.ConnectAsync(_mailSettings.Host, _mailSettings.Port, SecureSocketOptions.Auto).ConfigureAwait(false);
            try
            {
                await client.SendAsync(mimeMessage).ConfigureAwait(false);
            }
            finally
            {
                // Runs after a failed send too, sending QUIT before the using disposes the client.
                await client.DisconnectAsync(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// True when the mail was handed to the SMTP server; a failure is logged and gives false.
        /// </summary>
        public async Task<bool> SendEmailWithFeedbackResponseAsync(MessageDto messageDto)
        {
            try
            {
                await SendEmailAsync(messageDto).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                // Null-conditional because a null DTO also lands here, through the exception
                // CreateMimeMessageAsync throws on it.
                _logger.LogError(ex, "Sending mail \"{Subject}\" failed.", messageDto?.Subject);
                return false;
            }
        }

        private async Task<MimeMessage> CreateMimeMessageAsync(MessageDto message)
        {
            var mimeMessage = new MimeMessage();
            mimeMessage.From.Add(new MailboxAddress(string.Empty, _mailSettings.SenderAddress));
            mimeMessage.To.AddRange(message.To);
            mimeMessage.Subject = message.Subject;

            var bodyBuilder = new BodyBuilder { HtmlBody = message.Content };
            if (message.Attachments != null)
            {
                foreach (var attachment in message.Attachments)
                {
                    using var stream = new MemoryStream();
                    await attachment.CopyToAsync(stream).ConfigureAwait(false);
                    // A missing content type defaults to application/octet-stream; a malformed one
                    // makes ContentType.Parse throw, failing the whole send.
                    var contentType = string.IsNullOrWhiteSpace(attachment.ContentType)
                        ? new ContentType("application", "octet-stream")
                        : ContentType.Parse(attachment.ContentType);
                    bodyBuilder.Attachments.Add(attachment.FileName, stream.ToArray(), contentType);
                }
            }

            // Without attachments the body is a single text/html part; with them it is
            // multipart/mixed.
            mimeMessage.Body = bodyBuilder.ToMessageBody();
            return mimeMessage;
        }
    }
}
