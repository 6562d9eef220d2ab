/*
 * Wraps one Utin string whose Newtonsoft key is pinned to "Utin".
 */
using Newtonsoft.Json;

namespace Application.Dtos
{
    public class PayerUtinDto
    {
        [JsonProperty("Utin")]
        public string Utin { get; set; }
    }
}
