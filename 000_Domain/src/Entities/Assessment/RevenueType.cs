namespace Domain.Entities.Assessment
{
    public class RevenueType
    {
        public int RevenueTypeID { get; set; }
    }
}
