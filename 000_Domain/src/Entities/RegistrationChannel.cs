using System.ComponentModel.DataAnnotations;

namespace Domain.Entities
{
    public class RegistrationChannel
    {
        [Key]
        public string ChannelCode { get; set; }
        public string ChannelName { get; set; }
    }
}
