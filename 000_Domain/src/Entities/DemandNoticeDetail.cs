namespace Domain.Entities
{
    public class DemandNoticeDetail
    {
        public int DemandNoticeDetailId { get; set; }
        public int EntityType { get; set; }
        public string CompliantIndentifier { get; set; }
    }
}
