/*
 * Sets a payer's FENROTOR TIN, keyed by reference number and guarded by an OTP; it has the fields
 * of UpdateTaxPayerFENROTORTinDto, except that the phone field is named PhoneNo.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class UpdateTaxPayerTinCommand : IRequestWrapper<string>
    {
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public string FENROTORTin { get; set; }
        public string TaxPayerReferenceNo { get; set; }
        public string Otp { get; set; }
    }
}
