namespace Application.Enums
{
    /// <summary>
    /// RegTypeCode values stored on newly registered tax agents.
    /// </summary>
    public static class RegistrationTypeCode
    {
        public const string AdHoc = "AD";
        public const string ThirtdPartyRegistration = "AG";
    }
}
