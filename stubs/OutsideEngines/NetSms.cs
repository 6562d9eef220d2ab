// Stand-in for the SMS gateway that sends payer notifications; no gateway is reachable here.
// Nothing is sent: each message is appended to a local outbox file (path from the NETSMS_OUTBOX
// environment variable, default netsms-outbox.txt in the temp folder) and the call answers false.
using System;
using System.IO;
using System.Threading.Tasks;

namespace OutsideEngines
{
    public static class NetSms
    {
        private static readonly object OutboxLock = new object();

        /// <summary>
        /// Writes the message to the local outbox. False: no SMS went out.
        /// </summary>
        public static Task<bool> SendSmsAsync(string phoneNumber, string title, string message)
        {
            var outbox = Environment.GetEnvironmentVariable("NETSMS_OUTBOX")
                         ?? Path.Combine(Path.GetTempPath(), "netsms-outbox.txt");
            lock (OutboxLock)
            {
                File.AppendAllText(outbox, $"{DateTime.UtcNow:O}\t{phoneNumber}\t{title}\t{message}{Environment.NewLine}");
            }

            return Task.FromResult(false);
        }
    }
}
