/*
 * Holds one TIN for the downloaded-record update command.
 */
namespace Application.Dtos.TaxAgent
{
    public class TaxAgentDetailsUpdate
    {
        public string TaxAgentTIN { get; set; }
    }
}
