/*
 * Describes one town by id and name, linked to an Lga through LgaId.
 */
namespace Application.Dtos
{
    public class TownDto
    {
        public int TownID { get; set; }
        public string TownName { get; set; }
        public int LgaId { get; set; }
    }
}
