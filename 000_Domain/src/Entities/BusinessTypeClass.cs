using System.ComponentModel.DataAnnotations;

namespace Domain.Entities
{
    public class BusinessTypeClass
    {
        [Key]
        public int BusinessClassId { get; set; }
        public string BusinessClassName { get; set; }
        public Agency Agency { get; set; }
    }
}
