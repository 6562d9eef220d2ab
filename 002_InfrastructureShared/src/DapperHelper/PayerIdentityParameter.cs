namespace Infrastructure.Shared.DapperHelper
{
    /// <summary>
    /// Dapper parameter object for queries that take one @payerIdentity value.
    /// </summary>
    public class PayerIdentityParameter<T>
    {
        public PayerIdentityParameter(T payerIdentity)
        {
            this.payerIdentity = payerIdentity;
        }

        public T payerIdentity { get; set; }
    }
}
