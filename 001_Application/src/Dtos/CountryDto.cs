/*
 * Holds a country's id, code, name and capital city.
 */
namespace Application.Dtos
{
    public class CountryDto
    {
        public int CountryId { get; set; }
        public string Capital { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
    }
}
