/*
 * Searches for a tax agent by RCC number, FENROTOR TIN or phone; MappingProfile copies these
 * fields by name into SearchParameters.
 */
using Application.Dtos.TaxAgent;
using Application.Wrappers;

namespace Application.Commands
{
    public class SearchAgentRecordCommand : IRequestWrapper<ViewTaxAgentDto>
    {
        public string RccNo { get; set; }
        public string FENROTORTin { get; set; }
        public string PhoneNo { get; set; }
    }
}
