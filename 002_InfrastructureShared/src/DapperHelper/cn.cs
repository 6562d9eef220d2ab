namespace Infrastructure.Shared.DapperHelper
{
    /// <summary>
    /// Dapper parameter object for queries that take one @payerIdentity value.
    /// </summary>
    public class cn<T>
    {
        public cn(T payerIdentity)
        {
            this.payerIdentity = payerIdentity;
        }

        public T payerIdentity { get; set; }
    }
}
