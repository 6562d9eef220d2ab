/*
 * Contact person of a tax agent, with an id that can be null.
 */
namespace Application.Dtos.TaxAgent
{
    public class ContactPersonDto
    {
        public int? ContactPersonId { get; set; }
        public string Name { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
    }
}
