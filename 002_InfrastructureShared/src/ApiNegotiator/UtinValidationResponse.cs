namespace Infrastructure.Shared.ApiNegotiator
{
    /// <summary>
    /// Body returned by the UTIN validation service. Status carries the service's numeric status
    /// code as text; DateCreated and Dob are day-month-year strings.
    /// </summary>
    public class UtinValidationResponse
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public string DateCreated { get; set; }
        public string Dob { get; set; }
        public string CacNumber { get; set; }
    }
}
