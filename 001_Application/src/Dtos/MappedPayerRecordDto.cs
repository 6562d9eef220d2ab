/*
 * Pairs an agent's UTIN and name with a present address.
 */
namespace Application.Dtos
{
   public class MappedPayerRecordDto
    {
        public string AgentUTIN { get; set; }
        public string AgentName { get; set; }

        public string PresentAddress { get; set; }
    }
}
