/*
 * Describes one state by id, code, name and parent country id.
 */
namespace Application.Dtos
{
    public class StateDto
    {
        public int StateId { get; set; }
        public string StateCode { get; set; }
        public string StateName { get; set; }
        public int CountryId { get; set; }
    }
}
