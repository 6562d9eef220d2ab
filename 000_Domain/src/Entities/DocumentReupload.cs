namespace Domain.Entities
{
    public class DocumentReupload
    {
        public int DocumentReuploadId { get; set; }
        public string FileId { get; set; }
        public string Fileid2 { get; set; }
        public string TaxAgentTin { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
    }
}
