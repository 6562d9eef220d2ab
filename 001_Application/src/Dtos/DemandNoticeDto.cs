namespace Application.Dtos
{
    /// <summary>
    /// One demand notice row returned by the DemandNotice* procedures.
    /// </summary>
    public class DemandNoticeDto
    {
        public string StateIndividualTIN { get; set; }
        public string PayerName { get; set; }
        public string AssessmentRefNo { get; set; }
        public decimal? AssessmentAmount { get; set; }
        public decimal? DemandNoticeAmount { get; set; }
        public decimal? PenaltyAmount { get; set; }
        public decimal? GrandTotal { get; set; }
    }
}
