/*
 * Holds only the description of a registration type.
 */
namespace Application.Dtos.TaxAgent
{
    public class RegistrationTypeDto
    {
        public string RegTypeDescription { get; set; }
    }
}
