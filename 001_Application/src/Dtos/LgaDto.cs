/*
 * Carries an Lga's numeric id, code and name.
 */
namespace Application.Dtos
{
    public class LgaDto
    {
        public int LgaId { get; set; }
        public string LgaCode { get; set; }
        public string LgaName { get; set; }
    }
}
