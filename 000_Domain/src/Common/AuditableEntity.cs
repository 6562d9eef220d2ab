namespace Domain.Common
{
    /// <summary>
    /// Base of entities whose creation and last change are stamped by
    /// ApplicationDbContext.SaveChangesAsync.
    /// </summary>
    public abstract class AuditableEntity
    {
        public DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string ModifiedBy { get; set; }
    }
}
