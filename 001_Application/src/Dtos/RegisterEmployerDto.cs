/*
 * MappingProfile maps this to AdhocReg, matching properties by name.
 */
namespace Application.Dtos
{
    /// <summary>
    /// An individual registered as an ad hoc payer.
    /// </summary>
    public class RegisterEmployerDto
    {
        public string STIN { get; set; }
        public string Salution { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        /// <summary>
        /// The year of birth is held as a string, not a number or a date.
        /// </summary>
        public string YearOfBirth { get; set; }
        /// <summary>
        /// Only GenderId is nullable. TypeId, StateId and LgaId default to 0 when they are not set,
        /// and DateCreated defaults to DateTime.MinValue.
        /// </summary>
        public int? GenderId { get; set; }
        public int TypeId { get; set; }
        public int StateId { get; set; }
        public int LgaId { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string TIN { get; set; }
        public string MerchantCode { get; set; }
        public string AppName { get; set; }
        public string CreatedBy { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
