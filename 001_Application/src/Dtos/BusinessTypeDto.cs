/*
 * Describes a business type by id, name, description and category, with an optional approval flag
 * and approval date.
 */
namespace Application.Dtos
{
    public class BusinessTypeDto
    {
        public int BusinessTypeId { get; set; }
        public string? BusinessTypeName { get; set; }
        public string BusinessTypeDescription { get; set; }
        public string BusinessTypeCategory { get; set; }
        public bool? SbbaApproved { get; set; }
        public DateTime? SbbaApprovalDate { get; set; }
    }
}
