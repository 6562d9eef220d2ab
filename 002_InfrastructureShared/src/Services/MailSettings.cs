namespace Infrastructure.Shared.Services
{
    /// <summary>
    /// Bound from the "MailSettings" configuration section.
    /// </summary>
    public class MailSettings
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string SenderAddress { get; set; }
    }
}
