/*
 * Holds optional phone, RccNo and FENROTORTin search values, each starting as null.
 */
namespace Application.Dtos
{
    public class SearchParameters
    {
        public string PhoneNo { get; set; } = default;
        public string RccNo { get; set; } = default;

        public string FENROTORTin { get; set; } = default;
    }

}
