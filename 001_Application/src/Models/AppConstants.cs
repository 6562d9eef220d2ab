namespace Application.Models
{
    public static class AppConstants
    {
        /// <summary>
        /// Route of the endpoint that verifies a payer's email (PayerRegistrationController,
        /// "verify-payer-email"); it is appended to a base URL to build the verification link.
        /// </summary>
        public const string VerifyEmailRoute = "/api/v1/PayerRegistration/verify-payer-email";
    }
}
