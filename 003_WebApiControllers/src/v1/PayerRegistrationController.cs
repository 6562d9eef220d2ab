/*
 * Exposes the payer and tax-agent registration HTTP endpoints as thin adapters. Each action checks
 * its input, wraps or forwards it as a MediatR request through the inherited Sender, and turns the
 * handler's Response into an HTTP status. Most create, approve and update actions answer 400 on
 * failure, while the download, mapping and report actions answer 404. The list endpoints for grids
 * pass handler data through DevExtreme's DataSourceLoader, so the filtering, sorting and paging
 * the client sent are applied on the server. Only the OTP endpoint calls a service directly,
 * through the injected IOtpService, and three actions read caller identity from request headers
 * before they dispatch.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Dtos.TaxAgent;
using Application.Dtos.TaxPayer;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using DevExtreme.AspNet.Data;
using Infrastructure.Shared.Helpers;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebApi.Controllers;

namespace WebApi.Controllers.v1
{
    /// <summary>
    /// Marks every action in this controller as API version 1.0 for ASP.NET API versioning.
    /// </summary>
    [ApiVersion("1.0")]
    public class PayerRegistrationController : BaseApiController
    {
        /// <summary>
        /// Used only by SendOtp; every other action dispatches through the mediator Sender from the
        /// base controller instead of a direct service call.
        /// </summary>
        private readonly IOtpService _otpService;

        /// <summary>
        /// IOtpService is the only dependency injected here; the mediator comes from the base
        /// controller.
        /// </summary>
        public PayerRegistrationController(IOtpService otpService)
        {
            _otpService = otpService;
        }
        [HttpPost]
        [Route("get-payerId-corporate")]
        public async Task<IActionResult> CreateCorporatePayerAsync(CreateCorporatePayerCommand command)
        {
            // A null body is refused before dispatch, so the handler never receives a null
            // command. This error is a plain string, unlike the Response-shaped errors used by the
            // individual-payer actions further down.
            if (command is null) return BadRequest("Request cant be null.");
            // On failure the handler's own Response is returned as the 400 body, so its Message
            // reaches the caller unchanged.
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpPost]
        [Route("int/get-payerId-corporate-self")]
        public async Task<IActionResult> CreateCorporatePayerSelfServiceAsync(CreateCorporatePayerSelfServiceCommand command)
        {
            // Both header checks run before the body is looked at, in the order MerchantCode, then
            // SecretKey, then command. A request missing both headers therefore gets only the
            // MerchantCode message.
            if (!Request.Headers.ContainsKey("MerchantCode")) return BadRequest("Merchant Code is Required.");
            Request.Headers.TryGetValue("MerchantCode", out var merchantCodeValues);
            // StringValues can hold several values when a header repeats; only the first is kept.
            // If the header is present with an empty value, for example MerchantCode: "", the
            // check below answers "Merchant Code can't be null." rather than "Required".
            var merchantCode = merchantCodeValues.FirstOrDefault();
            if (string.IsNullOrEmpty(merchantCode))
            {
                return BadRequest("Merchant Code can't be null.");
            }
            // SecretKey goes through the same two stages: a missing header and an empty first
            // value give different 400 messages.
            if (!Request.Headers.ContainsKey("SecretKey")) return BadRequest("Secret Key is Required.");
            Request.Headers.TryGetValue("SecretKey", out var secretKeyValues);
            var secretKey = secretKeyValues.FirstOrDefault();
            if (string.IsNullOrEmpty(secretKey))
            {
                return BadRequest("Secret Key can't be null.");
            }
            // The body is examined only after both headers have passed.
            if (command is null) return BadRequest("Request cant be null.");
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpPost]
        [Route("self-approve-taxagents-registration-request")]
        public async Task<IActionResult> RegisterAgentAsync(ApproveTaxAgentRegistrationCommand command)
        {
            // A null body is refused before the mediator is called.
            if (command is null) return BadRequest("Request cant be null.");
            // On success the reply is a MessageClass rather than the handler's Response.
            // StatusMessage takes result.Data and StatusId is set to 1, so clients read a numeric
            // status instead of Succeeded.
            var message = new MessageClass();
            // A null or failed result is returned as the raw Response with 400 before the
            // MessageClass is filled.
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            if (result != null && result.Succeeded)
            {
                message.StatusMessage = result.Data;
                message.StatusId = 1;
                return Ok(message);
            }
            message.StatusMessage = string.IsNullOrEmpty(SessionNullChecker.ObjectToString(result.Message)) ? "Registration unsuccessful" : result.Message;
            message.StatusId = -1;
            return Ok(message);
        }

        [HttpPost]
        [Route("self-disapprove-taxagents-registration-request")]
        public async Task<IActionResult> DisApprovedTaxAgentAsync(DisapproveTaxAgentRegistrationCommand command)
        {
            // This action has no null-body guard; the bound command goes straight to the handler,
            // and a failure returns the handler's Response as 400.
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }
        [HttpPost]
        [Route("get-payerId-individual")]
        public async Task<IActionResult> CreateIndividualPayerAsync(CreateTaxPayerIndividualCommand command)
        {
            // Rejections here use a Response<string> body with Succeeded false, so callers of this
            // endpoint read Message and Succeeded from the same wrapper type on every path.
            if (command is null) return BadRequest(new Response<string>() { Message = "Request cant be null.", Succeeded = false });
            // ModelState holds binding and data-annotation errors for the command. When any exist,
            // that error dictionary becomes the 400 body and the handler is never called.
            if (!ModelState.IsValid)
                return BadRequest(ModelState);
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                // If the handler returns null, a failure Response is put in its place so the 400
                // body is never empty; a non-null failed result is returned unchanged.
                result ??= new Response<string>() { Message = "Operation failed.", Succeeded = false };
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpPost]
        [Route("create-tax-payer-individual")]
        public async Task<IActionResult> CreateIndividualTaxPayerAsync(CreateIndividualPayerCommand command)
        {
            // Same guard sequence as get-payerId-individual, but the request type is
            // CreateIndividualPayerCommand, so a different handler runs.
            if (command is null) return BadRequest(new Response<string>() { Message = "Request cant be null.", Succeeded = false });
            if (!ModelState.IsValid)
                return BadRequest(ModelState);
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                result ??= new Response<string>() { Message = "Operation failed.", Succeeded = false };
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpPost]
        [Route("create-tax-payer-individual-with-TIN")]
        public async Task<IActionResult> CreateIndividualTaxPayerWithFENROTORAsync(CreateIndividualPayerCommand command)
        {
            if (command is null)
                return BadRequest(new Response<RegistrationResponseDto> { Message = "Request cant be null.", Succeeded = false });

            // This route binds the same CreateIndividualPayerCommand as
            // create-tax-payer-individual and reaches the same handler. Its one extra rule is that
            // FENROTORTin must contain a non-whitespace character; a value of "   " is refused
            // here, before model validation runs.
            if (string.IsNullOrWhiteSpace(command.FENROTORTin))
                return BadRequest(new Response<RegistrationResponseDto> { Message = "FENROTOR TIN is required.", Succeeded = false });


            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // Dispatch and the null-result fallback follow the other individual-payer actions.
            var result = await Sender.Send(command);

            if (result == null || !result.Succeeded)
            {
                result ??= new Response<string> { Message = "Operation failed.", Succeeded = false };
                return BadRequest(result);
            }

            return Ok(result);
        }



        [HttpPost]
        [Route("send-otp")]
        public async Task<IActionResult> SendOtp([FromBody] string email)
        {
            // The email is read from a JSON string body, not the query string. Only an
            // InvalidOperationException from the OTP service becomes a 400 carrying its message;
            // any other exception leaves this action.
            try
            {
                // The service's reply is returned as the 200 body exactly as produced.
                var result = await _otpService.SendOtpAsync(email);
                return Ok(result);
            }
            catch (InvalidOperationException ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [Route("update-tax-payer-Tax-ID")]
        public async Task<IActionResult> UpdateTaxPayerJTBTINAsync(UpdateTaxPayerFENROTORTinDto request)
        {
            // Validation runs on the incoming DTO; its fields are copied into the command only
            // after that check passes.
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The DTO's PhoneNumber maps to the command's PhoneNo. The OTP travels in the same
            // command as the TIN, email, phone and reference number.
            var result = await Sender.Send(new UpdateTaxPayerTinCommand
            {
                Email = request.Email,
                PhoneNo = request.PhoneNumber,
                FENROTORTin = request.FENROTORTin,
                TaxPayerReferenceNo = request.TaxPayerReferenceNo,
                Otp = request.Otp
            });

            // A null handler result is replaced by a failure Response so the 400 body always
            // carries a Message.
            if (result == null || !result.Succeeded)
            {
                result ??= new Response<string> { Message = "Operation failed.", Succeeded = false };
                return BadRequest(result);
            }

            return Ok(result);
        }





        [HttpGet]
        [Route("get-stin/{email}")]
        public async Task<IActionResult> GetTaxPayerSTINAsync(string email)
        {
            // The email comes from the route segment; a blank or whitespace-only value is refused
            // before the query is built.
            if (string.IsNullOrWhiteSpace(email))
                return BadRequest("Email is required.");

            var result = await Sender.Send(new GetTaxPayerSTINQuery { Email = email });

            // A failed lookup answers 400 with the handler's Response.
            if (!result.Succeeded)
                return BadRequest(result);

            return Ok(result);
        }

        [HttpPost]
        [Route("approve-tax-payer-individual")]
        public async Task<IActionResult> ApproveIndividualPayerAsync(ApproveTaxPayerRegistrationCommand command)
        {
            // The null-body error is typed Response<RegistrationResponseDto>, the same wrapper
            // this handler's result uses, so the fallback below compiles against it.
            if (command is null) return BadRequest(new Response<RegistrationResponseDto>() { Message = "Request cant be null.", Succeeded = false });
            if (!ModelState.IsValid)
                return BadRequest(ModelState);
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                result ??= new Response<RegistrationResponseDto>() { Message = "Operation failed.", Succeeded = false };
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpPost]
        [Route("disapprove-tax-payer-individual")]
        public async Task<IActionResult> DisApproveIndividualPayerAsync(DisApproveTaxPayerRegistrationCommand command)
        {
            // Same null, validation, dispatch and fallback sequence as the approve action, with
            // string-typed Response bodies.
            if (command is null) return BadRequest(new Response<string>() { Message = "Request cant be null.", Succeeded = false });
            if (!ModelState.IsValid)
                return BadRequest(ModelState);
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                result ??= new Response<string>() { Message = "Operation failed.", Succeeded = false };
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpPost]
        [Route("validate-payer-fenrotor")]
        public async Task<IActionResult> ValidatePayerFENROTOR(ValidateFENROTORCommand command)
        {
            // Errors use Response<PayerDetails>, the result type this handler returns, so a failed
            // validation has the same generic shape as a successful one.
            if (command is null) return BadRequest(new Response<PayerDetails>() { Message = "Request cant be null.", Succeeded = false });
            if (!ModelState.IsValid)
                return BadRequest(ModelState);
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                result ??= new Response<PayerDetails>() { Message = "Operation failed.", Succeeded = false };
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpPost]
        [Route("get-payerTypes")]
        public async Task<IActionResult> GetPayerTypesAsync(DataSourceLoadOptions loadOptions)
        {
            // Reference-list pattern: the handler's collection is given to DataSourceLoader.Load,
            // which applies the filter, sort, paging and grouping the client sent in loadOptions.
            var result = await Sender.Send(new GetPayerTypesQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            // PrimaryKey is set only on the success path and names RegTypeCode as the field
            // DevExtreme uses to identify each row; the failure path loads without a key and
            // answers 404.
            loadOptions.PrimaryKey = new[] { "RegTypeCode" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-pending-tax-payer")]
        public async Task<IActionResult> GetPendingTaxPayerAsync(DataSourceLoadOptions loadOptions)
        {
            // Pending registrations use the same fetch-then-load shape.
            var result = await Sender.Send(new GetPendingTaxPayerRegistrationQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }

            // Rows are keyed by Id.
            loadOptions.PrimaryKey = new[] { "Id" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-tax-payer")]
        public async Task<IActionResult> GetTaxPayerAsync(DataSourceLoadOptions loadOptions)
        {
            // Registered payers use the same fetch-then-load shape.
            var result = await Sender.Send(new GetTaxPayerRegistrationQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            // Rows are keyed by PayerUtin.
            loadOptions.PrimaryKey = new[] { "PayerUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpPost]
        [Route("get-payerId-others")]
        public async Task<IActionResult> CreateOthersPayerAsync(CreateOthersPayerCommand command)
        {
            // A null body is refused before dispatch, and a failure returns the handler's Response
            // as 400.
            if (command is null) return BadRequest("Request cant be null.");
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }
        [HttpGet]
        [Route("verify-payerId")]
        public async Task<IActionResult> VerifyPayerIdAsync(string payerId)
        {
            // payerId is read from the query string. If it is missing it binds as null and is
            // refused with 400 before the query is built.
            if (payerId == null) return BadRequest("Request cant be null.");
            var result = await Sender.Send(new VerifyPayerIdQuery { PayerId = payerId });
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpGet]
        [Route("get-payerId-details")]
        public async Task<IActionResult> GetPayerIdDetailsAsync(string payerId)
        {
            // Same null rule and 400 mapping as verify-payerId, but a different query type
            // supplies the details.
            if (payerId == null) return BadRequest("Request cant be null.");
            var result = await Sender.Send(new GetPayerIdDetailsQuery { PayerId = payerId });
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }
        [HttpPost]
        [Route("update-payer-details")]
        public async Task<IActionResult> UpdatePayerDetailsAsync(PayerUpdateCommand command)
        {
            // A null body is refused; otherwise the command is dispatched unchanged.
            if (command is null) return BadRequest("Request cant be null.");
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpPost]
        [Route("verify-payer-email")]
        public async Task<IActionResult> VerifyPayerEmail(string payerUtin)
        {
            // payerUtin from the query string is the only input and is wrapped into
            // VerifyPayerEmailCommand.
            if (payerUtin == null) return BadRequest("PayerUtin cant be null.");

            var result = await Sender.Send(new VerifyPayerEmailCommand { PayerUtin = payerUtin });
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }
        [HttpPost]
        [Route("update-agent-details")]
        public async Task<IActionResult> UpdateAgentDetailsAsync(AgentUpdateCommand command)
        {
            // Agent counterpart of update-payer-details, with identical null and failure handling.
            if (command is null) return BadRequest("Request cant be null.");
            var result = await Sender.Send(command);
            if (result == null || !result.Succeeded)
            {
                return BadRequest(result);
            }
            return Ok(result);
        }

        [HttpGet]
        [Route("get-country-lists")]
        public async Task<IActionResult> GetCountryListAsync(DataSourceLoadOptions loadOptions)
        {
            // Countries are keyed by CountryId. The same fetch-then-load shape repeats for the
            // state, LGA, town, business-type, ownership, revenue-office, gender and
            // marital-status lists below, each with its own key field.
            var result = await Sender.Send(new GetCountryListQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "CountryId" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }


        [HttpGet]
        [Route("get-state-lists")]
        public async Task<IActionResult> GetStateListAsync(DataSourceLoadOptions loadOptions)
        {
            // States are keyed by StateId; the client uses StateId to request the LGA list.
            var result = await Sender.Send(new GetStateListQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "StateId" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-lga-lists")]
        public async Task<IActionResult> GetAllLgaListByStateIdAsync(DataSourceLoadOptions loadOptions, int stateId)
        {
            // Only positive ids are accepted; stateId=0 or stateId=-3 returns 400 before any query
            // is sent.
            if (stateId <= 0) return BadRequest("Request required valid State Id.");
            var result = await Sender.Send(new GetLgaListByStateIdQuery { StateId = stateId });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "LgaId" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }


        [HttpGet]
        [Route("get-town-lists")]
        public async Task<IActionResult> GetAllTownListByLgaIdAsync(DataSourceLoadOptions loadOptions, int lgaId)
        {
            // The same positive-id rule applies to lgaId; lgaId=0 returns 400 before the query is
            // sent.
            if (lgaId <= 0) return BadRequest("Request required valid Lga Id.");
            var result = await Sender.Send(new GetTownListByLgaIdQuery() { lgaId = lgaId });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TownID" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-businessType-lists")]
        public async Task<IActionResult> GetBusinessTypeListsAsync(DataSourceLoadOptions loadOptions)
        {
            // Business types are keyed by BusinessTypeId.
            var result = await Sender.Send(new GetBusinessTypeListsQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "BusinessTypeId" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }


        [HttpGet]
        [Route("get-businessOwnerShip-lists")]
        public async Task<IActionResult> GetBusinessOwnerShipListsAsync(DataSourceLoadOptions loadOptions)
        {
            // Ownership rows are keyed by BusinessOwnshipID, spelled as in the record type.
            var result = await Sender.Send(new GetBusinessOwnerShipListsQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "BusinessOwnshipID" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-revenueOffice-lists")]
        public async Task<IActionResult> GetRevenueOfficeAsync(DataSourceLoadOptions loadOptions)
        {
            // Revenue offices are keyed by RevenueOfficeID.
            var result = await Sender.Send(new GetRevenueOfficeQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "RevenueOfficeID" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-gender-lists")]
        public async Task<IActionResult> GetGenderListAsync(DataSourceLoadOptions loadOptions)
        {
            // Genders are keyed by GenderId.
            var result = await Sender.Send(new GetGenderListQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "GenderId" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-maritalStatus-lists")]
        public async Task<IActionResult> GetMaritalStatusListAsync(DataSourceLoadOptions loadOptions)
        {
            // Marital statuses are keyed by MaritalStatusId.
            var result = await Sender.Send(new GetMaritalStatusListQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "MaritalStatusId" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("download-all-tax-agent/{includeBackLog}")]
        public async Task<IActionResult> DownloadAllTaxAgentAsync([FromQuery] string merchantCode, [FromQuery] Application.Requests.PagedSearchRequest requestModel, bool includeBackLog = false)
        {
            // includeBackLog comes from the route segment, while merchantCode and the
            // PagedSearchRequest fields are bound from the query string; all three go into one
            // query. A failure answers 404 with the Response.
            var result = await Sender.Send(new GetAllTaxAgentForPDMSQuery() { IncludeBackLog = includeBackLog, MerchantCode = merchantCode, requestModel = requestModel });
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }




        [HttpPost]
        [Route("download-tax-agent")]
        public async Task<IActionResult> DownloadTaxAgentAsync(Application.Queries.GetAllTaxAgentForExternalPartyQuery request)
        {
            // The bound body is itself the MediatR request and is sent unchanged; a failure
            // answers 404.
            var result = await Sender.Send(request);
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }


        [HttpPost]
        [Route("update-all-tax-agent-downloadeded")]
        public async Task<IActionResult> UpdateAllTaxAgentRecordDownloadedAsync(List<TaxAgentDetailsUpdate> request)
        {
            // A missing or empty list is refused; for example, [] gives 400, so the command always
            // carries at least one record.
            if (request == null || request.Count <= 0) return BadRequest("request can't be null or empty");
            // The list is passed as collectionReportUpdateDetails. A failure is reported as 404,
            // in line with the download actions.
            var result = await Sender.Send(new UpdateAllTaxAgentRecordDownloadedCommand() { collectionReportUpdateDetails = request });
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }

        [HttpGet]
        [Route("download-all-tax-payer/{includeBackLog}")]
        public async Task<IActionResult> DownloadAllTaxPayerAsync([FromQuery] string merchantCode, [FromQuery] Application.Requests.PagedSearchRequest requestModel, bool includeBackLog = false)
        {
            // Tax-payer counterpart of download-all-tax-agent, with the same binding of route and
            // query values.
            var result = await Sender.Send(new GetAllTaxPayerForPDMSQuery() { IncludeBackLog = includeBackLog, MerchantCode = merchantCode, requestModel = requestModel });
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }



        [HttpPost]
        [Route("download-tax-payer")]
        public async Task<IActionResult> DownloadTaxPayerAsync(Application.Queries.GetAllTaxPayerForExternalPartyQuery request)
        {
            // The bound body is sent unchanged as the query; a failure answers 404.
            var result = await Sender.Send(request);
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }


        [HttpPost]
        [Route("update-all-tax-payer-downloadeded")]
        public async Task<IActionResult> UpdateAllTaxPayerRecordDownloadedAsync(List<TaxPayerDetailsUpdate> request)
        {
            // An empty or missing list is refused with 400, exactly as in the tax-agent version.
            if (request == null || request.Count <= 0) return BadRequest("request can't be null or empty");
            var result = await Sender.Send(new UpdateAllTaxPayerRecordDownloadedCommand() { collectionReportUpdateDetails = request });
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }

        [HttpGet]
        [Route("int/retrive-payer-Information")]
        public async Task<IActionResult> RetrievePayerInformationAsync()
        {
            // Both identity values come only from headers, checked in the order MerchantCode, then
            // PayerIdentity. A missing header and an empty first value give different 400
            // messages.
            if (!Request.Headers.ContainsKey("MerchantCode")) return BadRequest("Merchant Code is Required.");
            Request.Headers.TryGetValue("MerchantCode", out var merchantCodeValues);
            var merchantCode = merchantCodeValues.FirstOrDefault();
            if (string.IsNullOrEmpty(merchantCode))
            {
                return BadRequest("Merchant Code can't be null.");
            }
            if (!Request.Headers.ContainsKey("PayerIdentity")) return BadRequest("Payer Identity is Required.");
            // Only the first PayerIdentity value is used when the header repeats.
            Request.Headers.TryGetValue("PayerIdentity", out var payerIdentityValues);
            var payerIdentity = payerIdentityValues.FirstOrDefault();
            if (string.IsNullOrEmpty(payerIdentity))
            {
                return BadRequest("Payer Identity can't be null.");
            }

            // The two header values are the query's only inputs; this action reads nothing from
            // the body or the query string.
            var query = new RetrievePayerInformationQuery
            {
                MerchantCode = merchantCode,
                PayerIdentity = payerIdentity
            };
            var result = await Sender.Send(query);
            // A failed or null lookup answers 404 with the Response.
            if (result == null || !result.Succeeded) return NotFound(result);
            return Ok(result);
        }

        [HttpGet]
        [Route("int/retrive-payer-information-list")]
        public async Task<IActionResult> RetrievePayerInformationListAsync(DataSourceLoadOptions loadOptions)
        {
            // Same header sequence as retrive-payer-Information, feeding a list query instead.
            if (!Request.Headers.ContainsKey("MerchantCode")) return BadRequest("Merchant Code is Required.");
            Request.Headers.TryGetValue("MerchantCode", out var merchantCodeValues);
            var merchantCode = merchantCodeValues.FirstOrDefault();
            if (string.IsNullOrEmpty(merchantCode))
            {
                return BadRequest("Merchant Code can't be null.");
            }
            if (!Request.Headers.ContainsKey("PayerIdentity")) return BadRequest("Payer Identity is Required.");
            Request.Headers.TryGetValue("PayerIdentity", out var payerIdentityValues);
            var payerIdentity = payerIdentityValues.FirstOrDefault();
            if (string.IsNullOrEmpty(payerIdentity))
            {
                return BadRequest("Payer Identity can't be null.");
            }

            var query = new RetrievePayerInformationListQuery
            {
                MerchantCode = merchantCode,
                PayerIdentity = payerIdentity
            };
            var result = await Sender.Send(query);
            // A failure here still answers 200: the loader runs over whatever data came back, with
            // result?.Data guarding a null result, so the grid receives loader output rather than
            // an error status.
            if (result == null || !result.Succeeded)
            {
                return Ok(DataSourceLoader.Load(result?.Data, loadOptions));
            }
            // On success rows are keyed by Utin.
            loadOptions.PrimaryKey = new[] { "Utin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }


        [HttpGet]
        [Route("get-main-tax-agents")]
        public async Task<IActionResult> GetMainTaxAgents(DataSourceLoadOptions loadOptions)
        {
            // Main agents are fetched with the query's default settings, and a failure also
            // answers 200 through the loader.
            var result = await Sender.Send(new GetTaxAgentQuery());
            if (result == null || !result.Succeeded)
            {
                return Ok(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TaxAgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-all-cooperate-tax-agents")]
        public async Task<IActionResult> GetAllCorporateTaxAgents(DataSourceLoadOptions loadOptions)
        {
            // AllRecord = true sends the same GetTaxAgentQuery as get-main-tax-agents but asks for
            // the full set. Here a failure answers 404, unlike the main-agent route.
            var result = await Sender.Send(new GetTaxAgentQuery() { AllRecord = true });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result?.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TaxAgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }


        [HttpGet]
        [Route("get-branch-tax-agents")]
        public async Task<IActionResult> GetBranchTaxAgents(DataSourceLoadOptions loadOptions)
        {
            // Branch agents are keyed by TaxAgentTIN.
            var result = await Sender.Send(new GetBranchTaxAgentQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TaxAgentTIN" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-mapped-agents")]
        public async Task<IActionResult> GetMappedAgentsListAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin)
        {
            // mainTaxAgentTin from the query string selects the mapped agents and is passed on
            // without a blank check.
            var result = await Sender.Send(new GetMappedAgentQuery { MainTaxAgentTIN = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TaxAgentTIN" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpPost]
        [Route("tax-agent-mapping")]
        public async Task<IActionResult> TaxAgentMapping([FromBody] List<TaxAgentMappingDTO> model)
        {
            // The whole body list goes into one CreateTaxAgentMappingCommand, and a failure maps
            // to 404.
            var result = await Sender.Send(new CreateTaxAgentMappingCommand() { model = model });
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }


        [HttpPost]
        [Route("unMap-branch-tax-agent")]
        public async Task<IActionResult> UnMapBranchTaxAgent([FromBody] List<string> branchTaxAgentTin)
        {
            // Every TIN in the body list is sent in a single UnMapTaxAgentCommand, and a failure
            // maps to 404.
            var result = await Sender.Send(new UnMapTaxAgentCommand() { BranchTaxAgentTin = branchTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }


        [HttpGet]
        [Route("get-assessment-list-details")]
        public async Task<IActionResult> GetAssessmentListDetailsAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin)
        {
            // The mainTaxAgentTin parameter fills the query's MainAgentUtin. The same
            // parameter-to-property mapping and the AgentUtin row key repeat for every summary and
            // detail report down to get-agent-normalization-details.
            var result = await Sender.Send(new GetAssessmentListDetailsQuery { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("self-get-tax-payer-details")]
        public async Task<IActionResult> GetTaxPAyerDetailsAsync(string email, string phoneNo)
        {
            // Always answers 200 with the handler's Response, whatever it reports, so callers must
            // read Succeeded from the body; neither email nor phoneNo is checked here.
            var result = await Sender.Send(new GetTaxPayerDetailsQuery() { Email = email, PhoneNo = phoneNo });
            return Ok(result);
        }


        [HttpGet]
        [Route("get-assessment-Summary-details")]
        public async Task<IActionResult> GetAssessmentRepositorySummaryDetailsAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin)
        {
            // Assessment summary for the given main agent, loaded for a grid and keyed by
            // AgentUtin.
            var result = await Sender.Send(new GetAssessmentRepositorySummaryQuery() { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-collection-Summary-details")]
        public async Task<IActionResult> GetCollectionSummaryDetailsAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin)
        {
            // Collection summary for the given main agent, with the same load and key pattern.
            var result = await Sender.Send(new GetCollectionSummaryQuery() { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-agent-collection-details")]
        public async Task<IActionResult> GetAgentCollectionDetailsAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin)
        {
            // Per-agent collection detail, with the same load and key pattern.
            var result = await Sender.Send(new GetAgentCollectionQuery { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-annual-return-Summary-details")]
        public async Task<IActionResult> GetAnnualReturnSummaryDetailsAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin)
        {
            // Annual-return summary, with the same load and key pattern.
            var result = await Sender.Send(new GetAnnualReturnSummaryQuery() { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-normalization-Summary-details")]
        public async Task<IActionResult> GetNormalizationSummaryDetailsAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin)
        {
            // Normalization summary, with the same load and key pattern.
            var result = await Sender.Send(new GetNormalizationSummaryQuery { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }


        [HttpGet]
        [Route("get-agent-annual-return-details")]
        public async Task<IActionResult> GetAgentAnnualReturnDetailsAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin, string year)
        {
            // year is passed through as a string together with the agent TIN, with no parsing or
            // range check here.
            var result = await Sender.Send(new GetAgentAnnualReturnQuery { MainAgentUtin = mainTaxAgentTin, Year = year });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-agent-normalization-details")]
        public async Task<IActionResult> GetAgentNormalizationDetailsAsync(DataSourceLoadOptions loadOptions, string mainTaxAgentTin)
        {
            // Per-agent normalization detail, keyed by AgentUtin.
            var result = await Sender.Send(new GetAgentNormalizationQuery() { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpPost]
        [Route("tax-agent-merger")]
        public async Task<IActionResult> TaxAgentMerger([FromBody] TaxAgentMergerDto model)
        {
            // Validation wraps the whole action: invalid input returns the ModelState errors and
            // the mediator is never called.
            if (ModelState.IsValid)
            {
                // Four DTO fields are copied into the merger command: the main agent's reference
                // number and UTIN, the UTIN to compare against, and CreatedBy.
                var result = await Sender.Send(new TaxAgentMergerCommand()
                {
                    MainTaxAgentRefNo = model.MainTaxAgentRefNo,
                    MainTaxAgentUtin = model.MainTaxAgentUtin,
                    CompareTaxAgentUtin = model.CompareTaxAgentUtin,
                    CreatedBy = model.CreatedBy,
                });
                // Success is tested positively here, so a null result also falls through to the
                // 400 below.
                if (result != null && result.Succeeded)
                {
                    return Ok(result);
                }
                return BadRequest(result);
            }
            return BadRequest(ModelState);
        }

        [HttpGet]
        [Route("get-payer-cleanup-records-report")]
        public async Task<IActionResult> GetPayerCleanUpRecords(DataSourceLoadOptions loadOptions)
        {
            // The cleanup report takes no parameters and is keyed by AgentUtin.
            var result = await Sender.Send(new PayerCleanUpRecordsQuery() { });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUtin" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("get-merged-taxagent-report")]
        public async Task<IActionResult> GetMappedPayerRecords(DataSourceLoadOptions loadOptions)
        {
            // The merged-agent report is keyed by AgentUTIN, spelled as in the record type.
            var result = await Sender.Send(new GetMappedPayerRecordQuery());
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "AgentUTIN" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }
        [HttpGet]
        [Route("validate-stin")]
        public async Task<IActionResult> ValidateSTIN(string STIN)
        {
            // Both STIN checks answer 200 with the handler's Response whatever the outcome,
            // leaving Succeeded for the client to inspect. The two routes differ only in the query
            // type and therefore in which handler runs.
            var result = await Sender.Send(new ValidateSTINQuery { STIN = STIN });
            return Ok(result);
        }


        [HttpGet]
        [Route("validate-stin-new")]
        public async Task<IActionResult> ValidateSTINNew(string STIN)
        {
            var result = await Sender.Send(new ValidateSTINNewQuery { STIN = STIN });
            return Ok(result);
        }

        [HttpPost]
        [Route("self-search-payer-record")]
        public async Task<IActionResult> SearchPayerRecord([FromBody] SearchParameters searchParameters)
        {
            // Three search fields are copied from the body into the command, and the reply is
            // always 200. The agent search below copies the same three fields into a different
            // command.
            var result = await Sender.Send(new SearchPayerRecordCommand
            {
                RccNo = searchParameters.RccNo,
                FENROTORTin = searchParameters.FENROTORTin,
                PhoneNo = searchParameters.PhoneNo
            });
            return Ok(result);
        }

        [HttpPost]
        [Route("self-search-Agent-record")]
        public async Task<IActionResult> SearchAgentRecord([FromBody] SearchParameters searchParameters)
        {
            // The agent search sends the same fields to SearchAgentRecordCommand and also always
            // answers 200.
            var result = await Sender.Send(new SearchAgentRecordCommand
            {
                RccNo = searchParameters.RccNo,
                FENROTORTin = searchParameters.FENROTORTin,
                PhoneNo = searchParameters.PhoneNo
            });
            return Ok(result);
        }


        [HttpGet]
        [Route("self-get-all-tax-agents")]
        public async Task<IActionResult> GetAllTaxAgents(DataSourceLoadOptions loadOptions)
        {
            // All tax agents are keyed by TaxAgentReferenceNumber.
            var result = await Sender.Send(new GetAllTaxAgentQuery() { });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            return Ok(DataSourceLoader.Load(result.Data, loadOptions));
        }

        [HttpGet]
        [Route("self-get-all-tax-agents-registration")]
        public async Task<IActionResult> GetAllTaxAgentsRegistration(DataSourceLoadOptions loadOptions)
        {
            var result = await Sender.Send(new GetTaxAgentRegistrationQuery() { });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            // Rows are ordered by OrganizationName before the loader runs, so this is the order
            // seen when the client sends no sort; a sort in loadOptions is applied by the loader
            // on top of it.
            return Ok(DataSourceLoader.Load(result.Data.OrderBy(x => x.OrganizationName), loadOptions));
        }


        [HttpGet]
        [Route("self-get-all-tax-agents-from-registration")]
        public async Task<IActionResult> GetAllTaxAgentsFromRegistration(DataSourceLoadOptions loadOptions)
        {
            var result = await Sender.Send(new GetTaxAgentFromRegistrationQuery() { });
            if (result == null || !result.Succeeded)
            {
                return NotFound(DataSourceLoader.Load(result.Data, loadOptions));
            }
            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            // Same key and name ordering as the registration list, but the rows come from a
            // different query.
            return Ok(DataSourceLoader.Load(result.Data.OrderBy(x => x.OrganizationName), loadOptions));
        }


        [HttpGet]
        [Route("self-get-tax-agents-by-taxagentTIN")]
        public async Task<IActionResult> GetTaxAgentByTaxAgentTIN(string TaxAgentTIN)
        {
            // Always answers 200 with the handler's Response; TaxAgentTIN is passed on unchecked.
            var result = await Sender.Send(new GetTaxAgentByTaxAgentTINQuery { TaxAgentTIN = TaxAgentTIN });

            return Ok(result);
        }


        [HttpGet]
        [Route("self-get-assessment-Summary-details")]
        public async Task<IActionResult> GetSelfAssessmentRepositorySummaryDetailsAsync(string mainTaxAgentTin)
        {
            // Unlike the grid versions of these summaries, success returns only result.Data, and
            // failure returns 404 with no body, so the Response wrapper never reaches the client.
            var result = await Sender.Send(new GetAssessmentRepositoryQuery() { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound();
            }
            return Ok(result.Data);
        }

        [HttpGet]
        [Route("self-get-collection-Summary-details")]
        public async Task<IActionResult> GetSelfCollectionSummaryDetailsAsync(string mainTaxAgentTin)
        {
            // The collection report follows the same Data-only success and bodiless 404.
            var result = await Sender.Send(new GetCollectionReportQuery() { MainAgentUtin = mainTaxAgentTin });
            if (result == null || !result.Succeeded)
            {
                return NotFound();
            }
            return Ok(result.Data);
        }


        [HttpPost]
        [Route("self-remove-company-employee")]
        public async Task<IActionResult> ProcessEmployeeCompanyExits([FromBody] RemoveTaxAgentRegistrationCommand request)
        {
            // registerPayerUtin falls back to taxAgentReferenceNumber when it is null, and to an
            // empty string when both are null, so the handler never gets null there. For example,
            // registerPayerUtin null and taxAgentReferenceNumber "R1" is sent with
            // registerPayerUtin "R1".
            request.registerPayerUtin = request.registerPayerUtin ?? request.taxAgentReferenceNumber ?? string.Empty;
            var result = await Sender.Send(request);
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }

        [HttpGet]
        [Route("self-get-registered-staff")]
        public async Task<IActionResult> GetRegisteredStaff(DataSourceLoadOptions loadOptions, string taxAgentUtin)
        {
            // A blank or whitespace-only UTIN is refused before the query is sent.
            if (string.IsNullOrWhiteSpace(taxAgentUtin))
                return BadRequest("Tax Agent UTIN is required.");

            var result = await Sender.Send(new GetRegisteredStaffQuery { TaxAgentUtin = taxAgentUtin });

            // A failure still answers 200 through the loader. On success rows are keyed by UTIN
            // and ordered by FirstName before the loader applies the client's options.
            if (result == null || !result.Succeeded)
                return Ok(DataSourceLoader.Load(result.Data, loadOptions));

            loadOptions.PrimaryKey = new[] { "UTIN" };
            return Ok(DataSourceLoader.Load(result.Data.OrderBy(x => x.FirstName), loadOptions));
        }

        [HttpGet]
        [Route("self-update-view-payer-info")]
        public async Task<IActionResult> UpdateViewPayerInfo(UpdateViewPayerInfoCommand request)
        {
            // The bound command is sent as-is, and a failure answers 404 with the Response.
            var result = await Sender.Send(request);
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }

        [HttpGet]
        [Route("employee-dashboard-stat")]
        public async Task<IActionResult> EmployeeDashboardCard(string taxAgentRefNumber)
        {
            // taxAgentRefNumber is passed without a check, and a failure gives 404 with the
            // Response.
            var result = await Sender.Send(new GetCompliantAndUncompliantTaxPayersQuery { TaxAgentRefNumber = taxAgentRefNumber });
            if (result == null || !result.Succeeded)
            {
                return NotFound(result);
            }
            return Ok(result);
        }

        [HttpGet]
        [Route("get-uncompliant-taxpayers")]
        public async Task<IActionResult> GetAllUncompliantTaxPayers(DataSourceLoadOptions loadOptions, string taxAgentRefNumber)
        {
            // A blank or whitespace-only reference number is refused with 400.
            if (string.IsNullOrWhiteSpace(taxAgentRefNumber))
                return BadRequest("Tax Agent Ref number is required.");

            var result = await Sender.Send(new GetAllUncompliantTaxPayersQuery { TaxAgentRefNumber = taxAgentRefNumber });

            if (result == null || !result.Succeeded)
            {
                // A failed query still answers 200 through the loader, as in the registered-staff
                // list.
                return Ok(DataSourceLoader.Load(result.Data, loadOptions));
            }

            // Rows are keyed by TaxPayerReferenceNumber and ordered by FirstName before the
            // client's options are applied.
            loadOptions.PrimaryKey = new[] { "TaxPayerReferenceNumber" };
            return Ok(DataSourceLoader.Load(result.Data.OrderBy(x => x.FirstName), loadOptions));
        }


    }
}
