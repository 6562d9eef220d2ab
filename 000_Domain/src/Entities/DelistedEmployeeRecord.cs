namespace Domain.Entities
{
    public class DelistedEmployeeRecord
    {
        public int DelistedEmployeeRecordId { get; set; }
        public string PayerUtin { get; set; }
        public string DelistedByAgentRefNumber { get; set; }
        public string ReasonForDelisting { get; set; }
        public DateTime DateDelisted { get; set; }
    }
}
