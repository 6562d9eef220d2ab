using netDumbster.smtp;

namespace BackEnd.Tests
{
    /// <summary>
    /// The outside hosts the jobs call, started once for the test run on loopback ports: an SMTP
    /// sink and the OutsideServices replacement answering from outside-records.json.
    /// </summary>
    public static class OutsideHosts
    {
        private static readonly Lazy<(SimpleSmtpServer Smtp, string ServicesUrl)> Hosts = new(Start);

        public static SimpleSmtpServer Smtp => Hosts.Value.Smtp;

        public static string ServicesUrl => Hosts.Value.ServicesUrl;

        private static (SimpleSmtpServer, string) Start()
        {
            var smtp = SimpleSmtpServer.Start();
            var records = Path.Combine(AppContext.BaseDirectory, "outside-records.json");
            var services = OutsideServices.StubServer.Build(new[] { "--Records", records, "--urls", "http://127.0.0.1:0" });
            services.StartAsync().GetAwaiter().GetResult();
            return (smtp, services.Urls.First().TrimEnd('/') + "/");
        }

        /// <summary>
        /// The mails the sink has received for the address, oldest first.
        /// </summary>
        public static List<SmtpMessage> MailsTo(string address)
        {
            return Smtp.ReceivedEmail.Where(m => m.ToAddresses.Any(a => string.Equals(a.Address, address, StringComparison.OrdinalIgnoreCase))).ToList();
        }
    }
}
