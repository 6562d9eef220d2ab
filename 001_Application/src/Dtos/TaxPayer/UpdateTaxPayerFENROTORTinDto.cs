/*
 * Input for setting a payer's FENROTOR TIN, confirmed by an OTP.
 */
namespace Application.Dtos.TaxPayer
{
    public class UpdateTaxPayerFENROTORTinDto
    {
        public string TaxPayerReferenceNo { get; set; }
        public string FENROTORTin { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Otp { get; set; }
    }
}
