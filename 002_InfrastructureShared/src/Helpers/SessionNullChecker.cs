using System;

namespace Infrastructure.Shared.Helpers
{
    public static class SessionNullChecker
    {
        /// <summary>
        /// Null and DBNull become an empty string; any other value gives its ToString().
        /// </summary>
        public static string ObjectToString(this object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }

            return value.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Null, DBNull, blank and non-integer values become 0.
        /// </summary>
        public static int IntCheckNull(object value)
        {
            return int.TryParse(ObjectToString(value).Trim(), out int result) ? result : 0;
        }

        public static bool IsNull(this object value)
        {
            return value == null || value == DBNull.Value;
        }
    }
}
