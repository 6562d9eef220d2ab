using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace Infrastructure.Shared.ApiNegotiator
{
    /// <summary>
    /// Typed HttpClient for the outside services. Callers pass absolute URLs built from the
    /// AppSettings base URLs.
    /// </summary>
    public class GenericHttpClientHandlerService : IGenericHttpClientHandlerService
    {
        private readonly HttpClient _httpClient;
        private readonly AppSettings _appSettings;

        public GenericHttpClientHandlerService(HttpClient httpClient, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _appSettings = configuration.GetSection("AppSettings").Get<AppSettings>();
        }

        /// <summary>
        /// Sends a GET with a bearer token (when one is given) and the additional headers, and reads
        /// the JSON body as T. A failed status whose body is not JSON of that shape gives
        /// default(T); network failures throw.
        /// </summary>
        public async Task<T> GetAsync<T>(string url, string token, Dictionary<string, string> additionalHeaders)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (!string.IsNullOrWhiteSpace(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            using var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(body))
            {
                return default;
            }

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<T>(body);
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(body);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>
        /// GET {UtinValidationBaseUrl}{endpoint}/{utin}; for example "validUtin" and "1234567"
        /// call .../validUtin/1234567.
        /// </summary>
        public async Task<UtinValidationResponse> ValidateUtinCommonHttpClientHandlerAsync(string endpoint, string utin)
        {
            var url = $"{_appSettings.UtinValidationBaseUrl}{endpoint}/{Uri.EscapeDataString(utin ?? string.Empty)}";
            return await GetAsync<UtinValidationResponse>(url, null, null).ConfigureAwait(false);
        }
    }
}
