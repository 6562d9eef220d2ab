namespace Domain.Entities
{
    /// <summary>
    /// One audit trail row: the change made to one entity by one save. The value columns hold
    /// JSON objects keyed by property name.
    /// </summary>
    public class Audit
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string Type { get; set; }
        public string TableName { get; set; }
        public DateTime DateTime { get; set; }
        public string OldValues { get; set; }
        public string NewValues { get; set; }
        public string AffectedColumns { get; set; }
        public string PrimaryKey { get; set; }
    }
}
