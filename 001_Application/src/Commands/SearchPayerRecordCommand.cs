/*
 * Payer counterpart of the agent search; its fields map by name into SearchParameters, and the
 * result is a ViewTaxPayerDto.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class SearchPayerRecordCommand : IRequestWrapper<ViewTaxPayerDto>
    {
        public string RccNo { get; set; }
        public string FENROTORTin { get; set; }
        public string PhoneNo { get; set; }
    }
}
