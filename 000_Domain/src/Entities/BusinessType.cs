namespace Domain.Entities
{
    public class BusinessType
    {
        public int BusinessTypeId { get; set; }
        public string BusinessTypeName { get; set; }
        public string BusinessType1 { get; set; }
        public string BusinessTypeDescription { get; set; }
        public string BusinessTypeCategory { get; set; }
        public bool? ApprovedSbbaBusiness { get; set; }
        public DateTime? SbbaApprovalDate { get; set; }
        public int? BusinessClassId { get; set; }
        public BusinessTypeClass BusinessClass { get; set; }
    }
}
