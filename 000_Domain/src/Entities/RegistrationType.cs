using System.ComponentModel.DataAnnotations;

namespace Domain.Entities
{
    public class RegistrationType
    {
        [Key]
        public string RegTypeCode { get; set; }
        public string RegType { get; set; }
        public string RegTypeDescription { get; set; }
        public string Description { get; set; }
    }
}
