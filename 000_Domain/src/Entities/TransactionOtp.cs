namespace Domain.Entities
{
    /// <summary>
    /// A one-time value issued for a transaction, found by its code.
    /// </summary>
    public class TransactionOtp
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string OtpValue { get; set; }
    }
}
