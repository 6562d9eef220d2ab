namespace Domain.Entities.TaxAgents
{
    public class PayerCleanUpRecords
    {
        public int PayerCleanUpRecordsId { get; set; }
        public string RetainUtin { get; set; }
        public string RetainName { get; set; }
        public string RetainAddress { get; set; }
        public string RetainReferenceNumber { get; set; }
        public string DeletedUtin { get; set; }
        public string DeletedName { get; set; }
        public string DeletedAddress { get; set; }
        public string DeletedReferenceNumber { get; set; }
        public string DeletedBy { get; set; }
        public DateTime DateDeleted { get; set; }
    }
}
