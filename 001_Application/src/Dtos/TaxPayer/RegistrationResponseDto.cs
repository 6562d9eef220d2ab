/*
 * Registration reply for a taxpayer. RevenueOfficeId is a plain int, so a reply without a revenue
 * office carries 0.
 */
namespace Application.Dtos.TaxPayer
{
    public class RegistrationResponseDto
    {
        public string STIN { get; set; }
        public string Name { get; set; }
        public string TaxpayerId { get; set; }
        public string TaxpayerName { get; set; }
        public string Telephoneno { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public int RevenueOfficeId { get; set; }
        public string RevenueOfficeName { get; set; }
    }
}
