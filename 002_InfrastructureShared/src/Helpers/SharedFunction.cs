using System;
using System.Globalization;

namespace Infrastructure.Shared.Helpers
{
    public class SharedFunction
    {
        private static readonly string[] DateFormats =
        {
            "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss",
            "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy", "dd-MMM-yyyy", "d-MMM-yyyy",
            "dd MMM yyyy", "d MMM yyyy", "dd-MMMM-yyyy", "d MMMM yyyy", "yyyyMMdd"
        };

        /// <summary>
        /// Rewrites a date such as "05-03-1990", "05/03/1990", "05-Mar-1990" or
        /// "1990-03-05T00:00:00" as "yyyy-MM-dd" (day first for the numeric forms). An
        /// unrecognised value is returned unchanged.
        /// </summary>
        public string FormatDobDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            return DateTime.TryParseExact(value.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                : value;
        }

        /// <summary>
        /// Turns a month given as a number ("3", "03") or as an English or current-culture name
        /// or abbreviation ("Mar", "MARCH") into the full month name of the current culture, the
        /// form "MMMM" parses. An unrecognised value is returned unchanged.
        /// </summary>
        public string GetMonthMyString(string month)
        {
            if (string.IsNullOrWhiteSpace(month))
            {
                return month;
            }

            var current = CultureInfo.CurrentCulture.DateTimeFormat;
            var trimmed = month.Trim();
            if (int.TryParse(trimmed, NumberStyles.None, CultureInfo.InvariantCulture, out int number) && number >= 1 && number <= 12)
            {
                return current.GetMonthName(number);
            }

            foreach (var format in new[] { current, CultureInfo.InvariantCulture.DateTimeFormat })
            {
                for (var i = 1; i <= 12; i++)
                {
                    if (string.Equals(format.GetMonthName(i), trimmed, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(format.GetAbbreviatedMonthName(i), trimmed, StringComparison.OrdinalIgnoreCase))
                    {
                        return current.GetMonthName(i);
                    }
                }
            }

            return month;
        }
    }
}
