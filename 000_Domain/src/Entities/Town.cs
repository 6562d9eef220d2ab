namespace Domain.Entities
{
    public class Town
    {
        public int TownID { get; set; }
        public string TownName { get; set; }
        public int LgaId { get; set; }
    }
}
