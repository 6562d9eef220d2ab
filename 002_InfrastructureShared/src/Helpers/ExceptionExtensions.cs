using System;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The messages of the exception and all its inner exceptions, outermost first, joined by
        /// " --> ".
        /// </summary>
        public static string GetFullMessage(this Exception exception)
        {
            if (exception == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder(exception.Message);
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                builder.Append(" --> ").Append(inner.Message);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Writes the exception chain with types and stack traces to standard error and returns
        /// the same text.
        /// </summary>
        public static string Output(this Exception exception)
        {
            if (exception == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            var level = 0;
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (level > 0)
                {
                    builder.AppendLine("--- Inner exception ---");
                }

                builder.AppendLine($"{current.GetType().FullName}: {current.Message}");
                if (!string.IsNullOrWhiteSpace(current.StackTrace))
                {
                    builder.AppendLine(current.StackTrace);
                }

                level++;
            }

            var text = builder.ToString();
            Console.Error.WriteLine(text);
            return text;
        }
    }
}
