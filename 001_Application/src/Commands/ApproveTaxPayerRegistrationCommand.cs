using Application.Dtos.TaxPayer;
using Application.Wrappers;

namespace Application.Commands
{
    public class ApproveTaxPayerRegistrationCommand : IRequestWrapper<RegistrationResponseDto>
    {
        public string ContactEmail { get; set; }
        public string PayerUtin { get; set; }
        public string FENROTORTin { get; set; }
    }
}
