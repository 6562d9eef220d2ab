namespace Application
{
    /// <summary>
    /// Outcome of a registration step: StatusId 1 is success, negative values are failures.
    /// </summary>
    public class MessageClass
    {
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
        public string Message { get; set; }
        public object RecordResponseObject { get; set; }
        public bool IsSuccessful => StatusId == 1;
    }
}
