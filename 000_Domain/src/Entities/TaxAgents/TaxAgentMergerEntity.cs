namespace Domain.Entities.TaxAgents
{
    /// <summary>
    /// A staff row of an agent, from the TaxpayerMergers set.
    /// </summary>
    public class TaxAgentMergerEntity
    {
        public int TaxAgentMergerEntityId { get; set; }
        public string TaxAgentUtin { get; set; }
        public string FENROTOR { get; set; }
    }
}
