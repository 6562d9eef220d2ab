namespace Domain.Entities.TaxAgents
{
    /// <summary>
    /// A staff row of an agent, from the TaxpayerMergers set; it carries no key of its own.
    /// </summary>
    public class TaxAgentMergerEntity
    {
        public string TaxAgentUtin { get; set; }
        public string FENROTOR { get; set; }
    }
}
