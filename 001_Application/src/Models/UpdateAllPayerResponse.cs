/*
 * Holds one StatusDetails entry per reference number of a bulk payer update.
 */
namespace Application.Models
{
    public class UpdateAllPayerResponse
    {
        public List<StatusDetails> statusDetails { get; set; }
    }
}
