/*
 * Bundles property-level validation failures into one exception with a fixed message, so a caller
 * can catch it and report each property with its own message.
 */
using System.Collections.Generic;

namespace Application.Exceptions
{

    public sealed class ValidationError
    {
        public string PropertyName { get; set; }
        public string ErrorMessage { get; set; }

        public ValidationError(string propertyName, string errorMessage)
        {
            // Null inputs become empty strings, so readers of a ValidationError never get a null
            // name or message.
            PropertyName = propertyName ?? string.Empty;
            ErrorMessage = errorMessage ?? string.Empty;
        }
    }

    public class ValidationException : System.Exception
    {
        public IReadOnlyCollection<ValidationError> Errors { get; }

        public ValidationException(IReadOnlyCollection<ValidationError> errors)
            : base("One or more validation failures occurred.")
        {
            Errors = errors;
        }
    }
}
