using System;
using System.Security.Cryptography;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    public static class OtpHelper
    {
        /// <summary>
        /// A code of the given number of random decimal digits, leading zeros kept.
        /// </summary>
        public static string GenerateOtp(int length)
        {
            var builder = new StringBuilder(length);
            for (var i = 0; i < length; i++)
            {
                builder.Append((char)('0' + RandomNumberGenerator.GetInt32(10)));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Lower-case hex SHA-256 of the UTF-8 value, so the same code always gives the same hash.
        /// </summary>
        public static string Hash(string value)
        {
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty));
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
