/*
 * Builds an outgoing mail message from recipient strings, a subject, content and uploaded form
 * files.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using MimeKit;

namespace Application.Dtos
{
    public class MessageDto
    {
        public List<MailboxAddress> To { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public IFormFileCollection Attachments { get; set; }

        public MessageDto(IEnumerable<string> to, string subject, string content, IFormFileCollection attachments)
        {
            To = new List<MailboxAddress>();
            // Each recipient string becomes a MimeKit MailboxAddress with an empty display name;
            // duplicates are kept, and a null sequence throws from Select.
            To.AddRange(to.Select(x => new MailboxAddress("", x)));
            Subject = subject;
            Content = content;
            Attachments = attachments;
        }
    }

}
