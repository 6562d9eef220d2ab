namespace Domain.Entities
{
    public class Director
    {
        public int DirectorId { get; set; }
        public string PayerUtin { get; set; }
    }
}
