namespace Domain.Entities
{
    public class AgencyType
    {
        public int AgencyTypeId { get; set; }
    }
}
