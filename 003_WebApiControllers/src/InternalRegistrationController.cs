/*
 * Serves payer and tax agent lookups under api/reg, sending every data request through the
 * injected entity manager. Most list endpoints call the entity manager and run the result through
 * DevExtreme's DataSourceLoader, which applies the grid's filtering, sorting and paging from the
 * load options. A null or unsuccessful result gives 404 with whatever data came back, still shaped
 * by the loader. Otherwise the action sets the key field name and returns 200. Several endpoints
 * take the merchant from the Tss-Merchant header and a JSON ServiceUserInfo from Tss-SerUI, whose
 * RevenueOffices scope the lookup. The fetch endpoints answer 400 when the result is null or
 * empty.
 */
using Application;
using Application.Dtos;
using static Application.Dtos.InternalPayersDto;
using Application.Interfaces;
using DevExtreme.AspNet.Data;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace WebApi.Controllers
{
    [ApiController]
    [Route("api/reg")]
    public class InternalRegistrationController : ControllerBase
    {
        /// <summary>
        /// Supplied by constructor injection and used by every action for all data access.
        /// </summary>
        private readonly IEntityManager _entityManager;

        public InternalRegistrationController(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }


        [HttpGet("agents/{merchantCode}")]
        public async Task<IActionResult> GetTaxAgentsAsync(DataSourceLoadOptions loadOptions, string merchantCode, CancellationToken cancellationToken)
        {
            // Null, empty and whitespace-only codes are all rejected before any lookup.
            if (string.IsNullOrWhiteSpace(merchantCode))
            {
                return BadRequest("Request cant be null.");
            }

            var response = _entityManager.FetchTaxAgentsByMerchantCode(merchantCode);

            // Both a null response and one with Succeeded false lead here. The loader still shapes
            // response?.Data, so the grid gets the same body format as on success.
            if (response is null || !response.Succeeded)
            {

                var errordata = await DataSourceLoader.LoadAsync(response?.Data, loadOptions,
                                 cancellationToken).ConfigureAwait(false);

                return NotFound(errordata);
            }

            // Set only on the success path, so the loader identifies rows by PayerUtin.
            loadOptions.PrimaryKey = new[] { "PayerUtin" };

            var data = await DataSourceLoader.LoadAsync(response.Data, loadOptions,
                    cancellationToken).ConfigureAwait(false);

            return Ok(data);
        }

        [HttpPost("registrations/Taxpayerinformation")]
        public async Task<IActionResult> GetPayerInformationAsync(InternalPayersDto.FetchPayerInput request, CancellationToken cancellationToken)
        {
            if (request is null)
            {
                return BadRequest("Request cant be null.");
            }

            // Unlike the grid endpoints, this one returns the entity manager's collection as is,
            // with no loader shaping.
            var response = await _entityManager.ReturnPayerDetailsByUtinOnlyAsync(request, cancellationToken);

            // An empty result is treated as a bad request rather than not found, and the body
            // echoes the null or empty collection.
            if (response is null || response.Count == 0)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }

        /// <summary>
        /// The {Agencycode} route segment binds to the agencycode parameter because route value
        /// matching ignores case.
        /// </summary>
        [HttpGet("agents/{merchantCode}/{Agencycode}")]
        public async Task<IActionResult> GetTaxAgentsByMerchantAndAgencyCodeAsync(DataSourceLoadOptions loadOptions, string merchantCode, string agencycode)
        {
            if (merchantCode == null || agencycode is null)
            {
                return BadRequest("Request cant be null.");
            }
            var response = await _entityManager.GetTaxAgentsByMerchantAndAgencyCodeAsync(merchantCode, agencycode);

            if (response is null || !response.Succeeded)
            {
                // The synchronous Load is used here and below, so the loader's work runs on the
                // request thread after the awaited lookup.
                return NotFound(DataSourceLoader.Load(response?.Data, loadOptions));
            }

            loadOptions.PrimaryKey = new[] { "PayerUtin" };

            var data = DataSourceLoader.Load(response.Data, loadOptions);
            return Ok(data);
        }


        [HttpGet("payers/{merchantCode}")]
        public async Task<IActionResult> GetTaxPayersByMerchantCodeAsync(DataSourceLoadOptions loadOptions, string merchantCode, bool? filterOutHighNetWorthIndividuals = false)
        {
            if (merchantCode == null)
            {
                return BadRequest("Request cant be null.");
            }
            var response = await _entityManager.GetTaxPayersByMerchantCodeAsync(merchantCode, filterOutHighNetWorthIndividuals);

            if (response is null || !response.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(response?.Data, loadOptions));
            }

            loadOptions.PrimaryKey = new[] { "PayerUtin" };

            var data = DataSourceLoader.Load(response.Data, loadOptions);
            return Ok(data);
        }




        [HttpGet("payerList")]
        public async Task<IActionResult> GetPayerListAsync(DataSourceLoadOptions loadOptions)
        {
            // If the header is absent, headerMerchant is an empty StringValues, so FirstOrDefault
            // gives null and the request ends in the 400 below.
            Request.Headers.TryGetValue("Tss-Merchant", out var headerMerchant);

            var merchantCode = headerMerchant.FirstOrDefault();
            // A missing Tss-SerUI header reads as an empty string, which Json.NET deserializes to
            // null. That also leads to the 400 branch.
            var serialisedString = HttpContext.Request.Headers["Tss-SerUI"].ToString();
            var serUI = JsonConvert.DeserializeObject<ServiceUserInfo>(serialisedString);

            if (merchantCode == null || serUI is null)
            {
                return BadRequest("Request cant be null.");
            }

            // Only the RevenueOffices part of the user info is passed on, to limit the payer list
            // for this merchant.
            var response = _entityManager.GetPayerList(merchantCode, serUI.RevenueOffices);

            if (response is null || !response.Succeeded)
            {
                var errordata = await DataSourceLoader.LoadAsync(response?.Data, loadOptions);

                return NotFound(errordata);
            }
            // This list is keyed by TaxPayerReferenceNumber, not by the PayerUtin used by the
            // merchant-route endpoints.
            loadOptions.PrimaryKey = new[] { "TaxPayerReferenceNumber" };

            var data = await DataSourceLoader.LoadAsync(response.Data, loadOptions);
            return Ok(data);
        }

        /// <summary>
        /// Uses the same header handling and lookup as payerList, but skips the loader.
        /// </summary>
        [HttpGet("payerListtest")]
        public IActionResult GetPayerListTest()
        {
            Request.Headers.TryGetValue("Tss-Merchant", out var headerMerchant);

            var merchantCode = headerMerchant.FirstOrDefault();
            var serialisedString = HttpContext.Request.Headers["Tss-SerUI"].ToString();
            var serUI = JsonConvert.DeserializeObject<ServiceUserInfo>(serialisedString);

            if (merchantCode == null || serUI is null)
            {
                return BadRequest("Request cant be null.");
            }

            var response = _entityManager.GetPayerList(merchantCode, serUI.RevenueOffices);

            if (response is null || !response.Succeeded)
            {
                return NotFound(response?.Data);
            }

            // ToList materialises the full list first; Take(2) then returns at most its first two
            // items, or fewer if the list is shorter.
            var records = response.Data.ToList().Take(2);

            return Ok(records);
        }

        [HttpGet("payerList1")]
        public IActionResult GetPayerList1(DataSourceLoadOptions loadOptions)
        {
            Request.Headers.TryGetValue("Tss-Merchant", out var headerMerchant);

            var merchantCode = headerMerchant.FirstOrDefault();
            var serialisedString = HttpContext.Request.Headers["Tss-SerUI"].ToString();
            var serUI = JsonConvert.DeserializeObject<ServiceUserInfo>(serialisedString);

            if (merchantCode == null || serUI is null)
            {
                return BadRequest("Request cant be null.");
            }

            var response = _entityManager.GetPayerList(merchantCode, serUI.RevenueOffices);

            if (response is null || !response.Succeeded)
            {
                // A failed lookup returns 404, with the unsliced data run through the loader.
                return NotFound(DataSourceLoader.Load(response?.Data, loadOptions));
            }
            List<InternalPayersDto.TaxPayerViewModel> list = response.Data.AsEnumerable().ToList();
            // The two-record cut happens before the loader runs, so its filtering, sorting and
            // paging see at most two rows. A filter that matches the third payer therefore returns
            // nothing.
            var records = list.Take(2);


            // Although the data comes from GetPayerList, this endpoint keys rows by PayerUtin
            // rather than TaxPayerReferenceNumber.
            loadOptions.PrimaryKey = new[] { "PayerUtin" };

            return Ok(DataSourceLoader.Load(records, loadOptions));
        }

        [HttpGet("agentList")]
        public async Task<IActionResult> GetAgentListAsync(DataSourceLoadOptions loadOptions)
        {
            Request.Headers.TryGetValue("Tss-Merchant", out var headerMerchant);

            var merchantCode = headerMerchant.FirstOrDefault();
            var serialisedString = HttpContext.Request.Headers["Tss-SerUI"].ToString();
            var serUI = JsonConvert.DeserializeObject<ServiceUserInfo>(serialisedString);

            if (merchantCode == null || serUI is null)
            {
                return BadRequest("Request cant be null.");
            }

            // Agent results are scoped by revenue office in the same way as payerList and keyed
            // below by TaxAgentReferenceNumber.
            var response = await _entityManager.GetAgentListAsync(merchantCode, serUI.RevenueOffices);

            if (response is null || !response.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(response?.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };

            var data = DataSourceLoader.Load(response.Data, loadOptions);
            return Ok(data);
        }

        [HttpPost("processEmployeeCompanyExits")]
        public async Task<IActionResult> GetEmployeeDetailsForCompanyExits()
        {
            // Each header value must be a JSON string literal. For example, the raw value "U123"
            // with quotes becomes U123 after DeserializeObject<string>.
            var serialisedString = SessionNullChecker.ObjectToString(HttpContext.Request.Headers["registerPayerUtin"]);
            var employerUtin = JsonConvert.DeserializeObject<string>(serialisedString);
            var serialisedTaxAgentRefNo = SessionNullChecker.ObjectToString(HttpContext.Request.Headers["registerTaxAgentRefNo"]);
            var taxAgentRefNo = JsonConvert.DeserializeObject<string>(serialisedTaxAgentRefNo);

            // Only the employer UTIN reaches the entity manager. Whatever MessageClass comes back
            // is returned with 200, with no success check.
            MessageClass messages = await _entityManager.GetEmployeeDetailsForCompanyExit(employerUtin);
            return Ok(messages);

        }

        [HttpPost("fetchAgentMultiple")]
        public IActionResult FetchMultipleAgentInformation(List<Fetchinfo> request)
        {
            // A null body gives 400. An empty list passes this check, and the 400 below then
            // handles it if the entity manager returns nothing.
            if (request is null)
            {
                return BadRequest("Request cant be null.");
            }

            // The whole batch goes to one synchronous call, and the collection it returns is sent
            // back as a single response.
            var response = _entityManager.FetchMultipleAgentInformation(request);

            if (response is null || response.Count == 0)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }

        [HttpPost("fetchAgent")]
        public async Task<IActionResult> FetchAgentInformationAsync(Fetchinfo request)
        {
            if (request is null)
            {
                return BadRequest("Request cant be null.");
            }

            var response = await _entityManager.FetchAgentInformationAsync(request);

            // A null or empty collection gives 400, and the body echoes it.
            if (response is null || response.Count == 0)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }

        [HttpPost("fetchPayerMultiple")]
        public IActionResult FetchMultiplePayerInformation(List<Fetchinfo> request)
        {
            if (request is null)
            {
                return BadRequest("Request cant be null.");
            }

            var response = _entityManager.FetchMultiplePayerInformation(request);

            if (response is null || response.Count == 0)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }

        [HttpPost("fetchPayer")]
        public IActionResult FetchPayerInformation([FromBody] Fetchinfo request)
        {
            if (request is null)
            {
                return BadRequest("Request cant be null.");
            }

            var response = _entityManager.FetchPayerInformation(request);

            if (response is null || response.Count == 0)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }
    }
}
