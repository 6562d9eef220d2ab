using System.ComponentModel.DataAnnotations;

namespace Domain.Entities
{
    public class File
    {
        [Key]
        public string FileId { get; set; }
        public string RefNo { get; set; }
        public string FileName { get; set; }
        public string Caption { get; set; }
        public string Ext { get; set; }
        public byte[] ByteData { get; set; }
        public int? FileTypeId { get; set; }
        public int? DocumentId { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? DateCreated { get; set; }
    }
}
