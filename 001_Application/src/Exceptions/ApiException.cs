/*
 * Defines an application exception whose message may be a composite format string.
 */
using System;
using System.Globalization;
using Microsoft.AspNetCore.Http;

namespace Application.Exceptions
{
    public class ApiException : Exception
    {
        public ApiException() : base() { }

        public ApiException(string message) : base(message) { }

        /// <summary>
        /// The arguments are formatted with the current culture, so "Payer {0} not found" with "X1"
        /// becomes "Payer X1 not found".
        /// </summary>
        public ApiException(string message, params object[] args) : base(string.Format(CultureInfo.CurrentCulture, message, args))
        {

        }
    }
}
