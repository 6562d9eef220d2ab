namespace Domain.Entities
{
    public class TaxAgentMappingAudit
    {
        public int TaxAgentMappingAuditId { get; set; }
        public string MainTaxagentUtin { get; set; }
        public string BranchTaxAgentUtin { get; set; }
        public string MappedBy { get; set; }
        public DateTime? UnMappedDate { get; set; }
        public string UnMappedBy { get; set; }
        public string Type { get; set; }
        public bool IsDeleted { get; set; }
    }
}
