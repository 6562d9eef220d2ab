namespace Domain.Entities
{
    public class MaritalStatus
    {
        public int MaritalStatusId { get; set; }
        public string MaritalStatusType { get; set; }
    }
}
