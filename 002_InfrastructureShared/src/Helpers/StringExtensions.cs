using System.Linq;
using System.Net.Mail;

namespace Infrastructure.Shared.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for a non-empty string made only of the ASCII digits 0-9.
        /// </summary>
        public static bool AreDigitsOnly(this string value)
        {
            return !string.IsNullOrEmpty(value) && value.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// True when the whole string is one plain address such as "name@example.com", without
        /// a display name.
        /// </summary>
        public static bool IsValidEmail(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return MailAddress.TryCreate(value, out MailAddress address) && address.Address == value;
        }
    }
}
