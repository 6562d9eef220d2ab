namespace Domain.Entities
{
    public class Gender
    {
        public int GenderId { get; set; }
        public string GenderName { get; set; }
    }
}
