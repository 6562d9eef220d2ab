/*
 * Carries the new profile values for the payer named by UTIN, and its declared result is a string.
 * The lookup ids are nullable, so an id left out of the request arrives as null rather than 0,
 * which would read as a real id.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class PayerUpdateCommand : IRequestWrapper<string>
    {
        public string UTIN { get; set; }
        public string CourtesyTitle { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string OtherName { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public int? RevenueOfficeID { get; set; }
        public int? LgaId { get; set; }
        public int? TownId { get; set; }
        public int? BusinessTypeId { get; set; }
        public string FENROTORTin { get; set; }
    }
}
