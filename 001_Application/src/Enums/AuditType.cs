/*
 * Kind of audited change; None is 0 and is the default.
 */
namespace Application.Enums
{
    public enum AuditType
    {
        None,
        Create,
        Update,
        Delete
    }
}
