/*
 * Normalises names and sends the two corporate-registration e-mails.
 * SendCorporateRegistrationMailsAsync builds an HTML message for each non-blank address and
 * appends the footer from BuildFooter. It then sends each message in turn through
 * IEmailService.SendEmailAsync, collecting failures instead of stopping, and folds them into one
 * error string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Application.Dtos;
using Application.Interfaces;
using Domain.Entities;
using Domain.Entities.TaxAgents;

namespace Infrastructure.Shared.Helpers
{
    public static class HelperUtilities
    {
        /// <summary>
        /// Trims the name and collapses every run of white space inside it to one space. Null
        /// stays null.
        /// </summary>
        public static string FormatName(string name)
        {
            if (name == null)
            {
                return null;
            }

            // \s+ also matches tabs and line breaks, so "  Ada \t\n Obi " gives "Ada Obi".
            return Regex.Replace(name.Trim(), @"\s+", " ");
        }

        /// <summary>
        /// Mails the registration notice to the organisation's address and the access-account
        /// notice to the individual's address. Blank addresses are skipped. The result is false,
        /// with the reasons, when nothing could be sent or any send failed.
        /// </summary>
        public static async Task<(bool isSuccessful, string? ErrorMsg)> SendCorporateRegistrationMailsAsync(TaxAgent organisation, Taxpayer individual, AppSettings appSettings, IEmailService emailService)
        {
            // Encoded because both values go into HTML; a null organisation or individual gives an
            // empty name or ID rather than throwing.
            var organisationName = WebUtility.HtmlEncode(organisation?.OrganizationName ?? string.Empty);
            // Both mails show the individual's PayerUtin as the Tax ID.
            var taxId = WebUtility.HtmlEncode(individual?.PayerUtin ?? string.Empty);
            var footer = BuildFooter(appSettings);

            var messages = new List<MessageDto>();
            if (!string.IsNullOrWhiteSpace(organisation?.Email))
            {
                var content = $@"<h2>Corporate Registration Successful</h2>
                        <p>{organisationName} has been registered and activated.</p>
                        <p>Tax ID:</p>
                        <h2>{taxId}</h2>
                        {footer}";
                messages.Add(new MessageDto(new[] { organisation.Email.Trim() }, "Corporate Registration", content, null));
            }

            if (!string.IsNullOrWhiteSpace(individual?.Email))
            {
                var content = $@"<h2>Access Account Created</h2>
                        <p>An access account has been created for {organisationName}.</p>
                        <p>Use this Tax ID to sign in:</p>
                        <h2>{taxId}</h2>
                        {footer}";
                messages.Add(new MessageDto(new[] { individual.Email.Trim() }, "Corporate Registration Access Account", content, null));
            }

            // Reached when both addresses are blank or their owners are null, so nothing is sent.
            if (messages.Count == 0)
            {
                return (false, "The registration has no e-mail address to notify.");
            }

            var errors = new List<string>();
            foreach (var message in messages)
            {
                // Each send has its own try because SendEmailAsync throws on failure, so a failed
                // first mail does not stop the second.
                try
                {
                    await emailService.SendEmailAsync(message);
                }
                catch (Exception ex)
                {
                    // One entry per failed mail, shaped "<recipients>: <outer message> --> <inner
                    // message>"; entries are joined with "; " below.
                    errors.Add($"{string.Join(", ", message.To.Select(x => x.Address))}: {ex.GetFullMessage()}");
                }
            }

            // If one of two mails fails the result is false even though the other was sent.
            return errors.Count == 0 ? (true, null) : (false, string.Join("; ", errors));
        }

        private static string BuildFooter(AppSettings appSettings)
        {
            // A null settings object gives no footer, so the mails end after the Tax ID.
            if (appSettings == null)
            {
                return string.Empty;
            }

            var footer = string.Empty;
            if (!string.IsNullOrWhiteSpace(appSettings.ComplaintEmail))
            {
                footer += $"<p>For enquiries, write to {WebUtility.HtmlEncode(appSettings.ComplaintEmail)}.</p>";
            }

            if (!string.IsNullOrWhiteSpace(appSettings.Website))
            {
                footer += $"<p>{WebUtility.HtmlEncode(appSettings.Website)}</p>";
            }

            return footer;
        }
    }
}
