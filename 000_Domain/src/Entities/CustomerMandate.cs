namespace Domain.Entities
{
    public class CustomerMandate
    {
        public int CustomerMandateId { get; set; }
        public int ContractorAgencyId { get; set; }
        public int CustomerAgencyID { get; set; }
        public string Status { get; set; }
    }
}
