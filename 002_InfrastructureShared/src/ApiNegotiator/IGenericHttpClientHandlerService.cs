/*
 * Contract for outbound HTTP calls: a GET that deserialises into T using a token and extra
 * headers, and a UTIN check against an endpoint.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Infrastructure.Shared.ApiNegotiator
{
    public interface IGenericHttpClientHandlerService
    {
        Task<T> GetAsync<T>(string url, string token, Dictionary<string, string> additionalHeaders);

        Task<UtinValidationResponse> ValidateUtinCommonHttpClientHandlerAsync(string endpoint, string utin);
    }
}
