namespace Domain.Entities.TaxAgents
{
    public class TaxAgentType
    {
        public int TaxAgentTypeId { get; set; }
        public string TaxAgentTypeName { get; set; }
        public string MerchantCode { get; set; }
    }
}
