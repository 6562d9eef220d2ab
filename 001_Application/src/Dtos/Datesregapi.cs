namespace Application.Dtos
{
    /// <summary>
    /// Date window of a registration pull; Yesterday and Tomorrow are date strings.
    /// </summary>
    public class Datesregapi
    {
        public string UTIN { get; set; }
        public string MerchantCode { get; set; }
        public string Yesterday { get; set; }
        public string Tomorrow { get; set; }
    }
}
