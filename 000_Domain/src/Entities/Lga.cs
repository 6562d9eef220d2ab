namespace Domain.Entities
{
    public class Lga
    {
        public int LgaId { get; set; }
        public string LgaCode { get; set; }
        public string LgaName { get; set; }
        public int StateId { get; set; }
    }
}
