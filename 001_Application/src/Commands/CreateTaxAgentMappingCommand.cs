using Application.Dtos.TaxAgent;
using Application.Wrappers;

namespace Application.Commands
{
    public class CreateTaxAgentMappingCommand : IRequestWrapper<object>
    {
        public List<TaxAgentMappingDTO> model { get; set; }
    }
}
