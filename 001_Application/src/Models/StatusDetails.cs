namespace Application.Models
{
    /// <summary>
    /// Outcome for one reference number of a bulk update; StatusId is 1 on success and -1 on
    /// failure.
    /// </summary>
    public class StatusDetails
    {
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public string ReferenceNumber { get; set; }
    }
}
