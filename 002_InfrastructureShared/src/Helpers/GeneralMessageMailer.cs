namespace Infrastructure.Shared.Helpers
{
    public static class GeneralMessageMailer
    {
        /// <summary>
        /// Builds the e-mail (HTML) and SMS texts that tell a payer the UTIN issued against its
        /// taxpayer number.
        /// </summary>
        public static (string emailbody, string smsbody) GeneralDetailsMessage(string payerName, string taxpayerNo, string utin)
        {
            var emailbody = "<p>Dear " + payerName + ",</p>"
                            + "<p>Your registration with taxpayer number <b>" + taxpayerNo + "</b> has been received.</p>"
                            + "<p>Your UTIN is <b>" + utin + "</b>. Please quote it in all your dealings with the revenue office.</p>";
            var smsbody = "Dear " + payerName + ", your UTIN for taxpayer number " + taxpayerNo + " is " + utin + ".";

            return (emailbody, smsbody);
        }
    }
}
