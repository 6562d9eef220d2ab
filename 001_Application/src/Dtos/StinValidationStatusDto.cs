/*
 * Holds three flags, for tax id, email and phone; each defaults to false.
 */
namespace Application.Dtos
{
   public class StinValidationStatusDto
    {
        public bool TaxId { get; set; }

        public bool Email { get; set; }

        public bool PhoneNo { get; set; }
    }
}
