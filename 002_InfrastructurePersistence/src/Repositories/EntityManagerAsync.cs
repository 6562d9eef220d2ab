/*
 * Looks up payers across three registration tables and registers corporate payers. The lookups
 * send one Dapper batch of three SELECTs (individual taxpayers, tax agent organisations, ad hoc
 * registrations), take the first match in that order and fall back to the vwPayerInfo view.
 * Corporate registration checks a transaction OTP, and checks the UTIN with an outside service. It
 * then builds a TaxAgent with a linked Taxpayer access account and contact person, fills in the
 * revenue office through ApplyRequiredRegSettings, saves with auditing switched off and then sends
 * notification mails. The methods share the injected ApplicationDbContext, the AppSettings read in
 * the constructor and the request URL kept for log entries.
 */
using Application;
using Application.Dtos;
using Application.Dtos.TaxPayer;
using Application.Enums;
using Application.Exceptions;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;
using AutoMapper;
using Dapper;
using DevExtreme.AspNet.Data;
using Domain.Common;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.ApiNegotiator;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {      
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IDapper _dapper;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Read once in the constructor from the AppSettings configuration section. It supplies the
        /// merchant code that scopes most EF queries, the connection setting for the Dapper calls
        /// and the default revenue office id.
        /// </summary>
        private readonly AppSettings _appSettings;
        private readonly ApplicationDbContext _context;
        /// <summary>
        /// Kept apart from _context and used here only to obtain the TaxPayerReferenceNumber given
        /// to a new contact person.
        /// </summary>
        private readonly IDbContext _iDbContext;
        private readonly IMapper _mapper;       
        private readonly IGenericHttpClientHandlerService _genericHttpClientHandlerService;
        private readonly Microsoft.Extensions.Logging.ILogger<EntityManagerAsync> _logger;
        private readonly IOtpService _otpService;
        private readonly IEmailService _emailService;

        /// <summary>
        /// Holds the request URL taken at construction; it is used only as extra text in error log
        /// entries.
        /// </summary>
        private readonly string _path = "";
        /// <summary>
        /// Reads the current HttpContext directly, so an instance can only be built while an HTTP
        /// request is being served.
        /// </summary>
        public EntityManagerAsync(ApplicationDbContext context, IHttpContextAccessor httpContextAccessor, IDapper dapper, 
            IConfiguration configuration, IMapper mapper, IGenericHttpClientHandlerService genericHttpClientHandlerService, IDbContext iDbContext,
            Microsoft.Extensions.Logging.ILogger<EntityManagerAsync> logger, IOtpService otpService, IEmailService emailService)
        {
            _httpContextAccessor = httpContextAccessor;
            _dapper = dapper;
            _configuration = configuration;
            _context = context;
            _mapper = mapper;
           _appSettings = _configuration.GetSection("AppSettings").Get<AppSettings>();
            _genericHttpClientHandlerService = genericHttpClientHandlerService;
            _iDbContext = iDbContext;
            _logger = logger;
            // Joins scheme, "://", host, path base and path with nothing else between them, so the
            // query string is not part of the logged URL.
            _path = $"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host.Value}{_httpContextAccessor.HttpContext.Request.PathBase.Value}{_httpContextAccessor.HttpContext.Request.Path.Value}";
            _otpService = otpService;
            _emailService = emailService;
        }       
        #region Payer lookup and corporate registration

        /// <summary>
        /// Reports whether the id is known in any of the three registrations: as a taxpayer UTIN, a
        /// tax agent TIN or an ad hoc STIN.
        /// </summary>
        public async Task<bool> VerifyPayerIdAsync(string payerId)
        {
            // Each SELECT yields the constant 1 on a match. UNION removes duplicates, so an id
            // present in all three tables still gives a single row, and no match gives no row.
            string query = @"
                SELECT 1 FROM Registration.Taxpayer WHERE PayerUtin = @payerId
                UNION 
                SELECT 1 FROM Registration.TaxAgent WHERE TaxAgentTIN = @payerId
                UNION 
                SELECT 1 FROM Registration.AdhocReg WHERE STIN = @payerId";

            var parameters = new DynamicParameters();
            parameters.Add("payerId", payerId);
            var res = await _dapper.GetAsync<string>(query, parameters, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);

            // An empty or null result from the wrapper means none of the three tables holds the
            // id.
            return !string.IsNullOrEmpty(res);
        }

        /// <summary>
        /// Resolves a payer by UTIN alone. It checks individuals, then organisations, then ad hoc
        /// registrations, and only then the vwPayerInfo view.
        /// </summary>
        public async Task<PayerInfoDto> GetPayerIdDetailsBeforeAsync(string payerId)
        {
            // PayerName for an individual joins title, surname, first and other names with single
            // spaces after COALESCE turns missing parts into empty strings. A null title, surname
            // Ade, first name Bola and null other name give " Ade Bola " with its outer spaces
            // kept. PayerType is the literal 'Ind', 'org' or 'Adhoc' for each statement. The ad
            // hoc statement joins LGA with INNER JOIN, so an ad hoc row whose LgaId has no LGA
            // record is not returned.
            string query =
            "SELECT COALESCE (CourtesyTitle, '') as CourtesyTitle, " +
            "COALESCE (Surname, '') as Surname, " +
            "COALESCE (FirstName, '') as FirstName, " +
            "COALESCE (OtherName, '') as OtherName, " +
            "COALESCE (CourtesyTitle, '') + ' ' + COALESCE (Surname, '') + ' ' + COALESCE (FirstName, '') + ' ' + COALESCE (OtherName, '') AS PayerName, " +
            "PayerUtin AS UTIN, " +
            "COALESCE (Address1, '') + ' ' + COALESCE (Address2, '') AS Address, " +
            "Email, " +
            "FENROTORTin, " +
            "PhoneNo1 AS TelephoneNumber, " +
            "Taxpayer.MerchantCode, " +
            "Address.TownID, " +
            "Address.LgaId, " +
            "LgaName, " +
            "'Ind' PayerType, " +
            "NULL AS BusinessTypeId, " +
            "NULL AS BusinessOwnshipID, " +
            "'False' AS IsPramary, " +
            "'False' AS IsParent, " +
            "StaffNumber, " +
            "NULL AS CACNumber, " +
            "RegTypeCode, " +
            "Address.RevenueOfficeID, " +
            "RevenueOfficeName, " +
            "DateCreated, " +
            "TaxAgentReferenceNumber, " +
            "FENROTORTin " +
            "FROM Registration.Taxpayer " +
            "LEFT JOIN Registration.Individualcontact ON Individualcontact.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber " +
            "LEFT JOIN Registration.Address ON Address.AddressID = Individualcontact.AddressID " +
            "LEFT JOIN Setting.Telephone ON Telephone.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber " +
            "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId " +
            "LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID " +
            "where PayerUtin = @PayerId;" +

            "SELECT OrganizationName AS PayerName, " +
            "TaxAgent.Email, " +
            "TaxAgent.IsPramary, " +
            "TaxAgent.IsParent, " +
            "TaxAgent.BusinessTypeID AS BusinessTypeId, " +
            "TaxAgent.BusinessOwnshipID AS BusinessOwnshipId, " +
            "ContactPerson.Name AS ContactName, " +
            "ContactPerson.Email AS ContactPersonEmail, " +
            "TaxAgentTIN AS UTIN, " +
            "COALESCE (Address1, '') + ' ' + COALESCE (Address2, '') AS Address, " +
            "MobileLine AS TelephoneNumber, " +
            "TaxAgent.MerchantCode, " +
            "Address.TownID, " +
            "Address.LgaId, " +
            "LgaName, " +
            "'org' PayerType, " +
            "StaffNumber, " +
            "RegistrationNumber AS CACNumber, " +
            "RegTypeCode, " +
            "Address.RevenueOfficeID, " +
            "RevenueOfficeName, " +
            "DateCreated, " +
            "Organizatiocontact.TaxAgentReferenceNumber, " +
            "FENROTORTin " +
            "FROM Registration.TaxAgent " +
            "LEFT JOIN Registration.Organizatiocontact ON Organizatiocontact.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber " +
            "LEFT JOIN Registration.ContactPerson ON ContactPerson.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber " +
            "LEFT JOIN Registration.Address ON Address.AddressID = Organizatiocontact.AddressID " +
            "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId " +
            "LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID " +
            "where TaxAgentTIN = @PayerId;" +
             
            "SELECT PayerName, STIN AS UTIN, " +
            "Address, " +
            "ContactName, " +
            "RegistrationNumber AS CACNumber, " +
            "'False' AS IsPramary, " +
            "'False' AS IsParent, " +
            "Email, " +
            "JTBTIN AS FENROTORTin, " +
            "PhoneNumber AS TelephoneNumber, " +
            "MerchantCode, " +
            "NULL AS TownID, " +
            "AdhocReg.LgaId, " +
            "LgaName, " +
            "'Adhoc' PayerType, "+
            "0, "+
            "NULL, " +
            "'AD' AS RegTypeCode, " +
            "NULL AS RevenueOfficeID, " +
            "NULL AS RevenueOfficeName, " +
            "NULL AS DateCreated, " +
            "NULL AS TaxAgentReferenceNumber, " +
            "NULL AS FENROTORTin, " +
            "NULL AS BusinessTypeId, " +
            "BusinessOwnshipID AS BusinessOwnshipId " +
            "FROM Registration.AdhocReg " +
            "INNER JOIN Setting.LGA ON LGA.LgaId = AdhocReg.LgaId " +
            "where STIN = @PayerId;";


            // The three SELECTs run in one batch and must be read in this order. The first set is
            // read with ReadFirstOrDefault, so a taxpayer with several Telephone rows gives its
            // first row. An individual match wins over an organisation, which wins over an ad hoc
            // payer. The anonymous object binds @PayerId in all three statements.
            var cmd = new Dapper.CommandDefinition(query, new { PayerId = payerId });
            using IDbConnection connection = _dapper.GetDbconnection(_appSettings.DefaultConnection);
            // Read the result sets
            using (var multi = await connection.QueryMultipleAsync(cmd))
            {
                // Read individual payer
                PayerInfoDto individualPayer = await multi.ReadFirstOrDefaultAsync<PayerInfoDto>();
                // Read agent payers
                IEnumerable<PayerInfoDto> agentpayer = await multi.ReadAsync<PayerInfoDto>();
                // Read adhoc payers
                IEnumerable<PayerInfoDto> adhoc = await multi.ReadAsync<PayerInfoDto>();
                // Check if there's an individual payer
                if (individualPayer != null)
                {
                    return individualPayer;
                }
                // Check if there are any agent payers
                else if (agentpayer.Any())
                {
                    // Return the first agent payer
                    return agentpayer.FirstOrDefault();
                }
                // Check if there are any adhoc payers
                else if (adhoc.Any())
                {
                    // Return the first adhoc payer
                    return adhoc.FirstOrDefault();
                }
            }
            // If no payer found, fall back to the payer info view
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("PayerId", payerId);
            // Passes the connection setting through the IDapper wrapper instead of reusing the
            // connection opened for the batch, and matches the view on UTIN only.
            return await _dapper.GetAsync<PayerInfoDto>("SELECT * FROM [dbo].[vwPayerInfo] WHERE UTIN = @PayerId", parameters, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
        }
        /// <summary>
        /// Detaches an employee from its company: finds the taxpayer by UTIN within the configured
        /// merchant, clears its TaxAgentReferenceNumber and saves. Returns StatusId 1 when the
        /// reference is cleared. Returns -1 when no record matches, or when any error other than a
        /// concurrency conflict occurs.
        /// </summary>
        public async Task<MessageClass> GetEmployeeDetailsForCompanyExit(string sentTaxPayerUtin)
        {
            MessageClass message = new MessageClass();
            Taxpayer taxpayer = new Taxpayer();
            try
            {         
                // Check for the taxpayer in the database
                taxpayer = await _context.Taxpayers
                    .Where(x => x.PayerUtin == sentTaxPayerUtin && x.MerchantCode == _appSettings.MerchantCode)
                    .FirstOrDefaultAsync();                

                // The lookup is limited to the configured merchant code, so a taxpayer with this
                // UTIN under another merchant is reported as not found.
                if (taxpayer == null)
                {
                    message.StatusId = -1;
                    message.StatusMessage = $"Opps! Unable to find a matching record with this payer in our database. Thanks.";
                    message.RecordResponseObject = message.StatusMessage;
                    return message;
                }

                // When an empty UTIN is sent and matches a stored empty UTIN, this branch is
                // skipped and the default MessageClass is returned unchanged.
                if (taxpayer != null && !string.IsNullOrEmpty(taxpayer.PayerUtin))
                {
                    // Clearing sets null, whereas a new access account in
                    // ProcessCorporateRegistrationAsync starts with an empty string.
                    taxpayer.TaxAgentReferenceNumber = null;
                    // Synchronous save of the one tracked change; a concurrency conflict raised
                    // here is handled by the catch below, not turned into a status.
                    _context.SaveChanges();
                    message.StatusMessage = "Transaction Successful.";
                    message.StatusId = 1;
                }
            }
            catch (DbUpdateConcurrencyException ex)
            {
                // Rethrown as InvalidOperationException with the full exception message, so the
                // caller gets an exception rather than a StatusId.
                throw new InvalidOperationException("DbUpdateConcurrencyException occurred while doing password reset. " + ex.GetFullMessage());
            }
            catch (Exception excpMain)
            {
                // Any other failure is logged with the request URL and returned as StatusId -1,
                // with the exception message in both StatusMessage and RecordResponseObject.
                string MainExceptionMessage =  excpMain.Output();
                _logger.LogError(MainExceptionMessage, "GetEmployeeDetailsForCompanyExit failed", "ApplicationPath " + _path);
                message.StatusId = -1;
                message.StatusMessage = excpMain.Message;
                message.RecordResponseObject = message.StatusMessage;
            }
            return message;
        }
        /// <summary>
        /// Resolves a payer by UTIN or FENROTOR TIN, with the same table order and fallback as
        /// GetPayerIdDetailsBeforeAsync.
        /// </summary>
        public async Task<PayerInfoDto> GetPayerIdDetailsAsync(string payerId)
        {
            // Unlike GetPayerIdDetailsBeforeAsync, each statement also matches FENROTORTin, so a payer
            // can be found by either number.
            string query =
            "SELECT COALESCE(CourtesyTitle, '') AS CourtesyTitle, " +
            "       COALESCE(Surname, '') AS Surname, " +
            "       COALESCE(FirstName, '') AS FirstName, " +
            "       COALESCE(OtherName, '') AS OtherName, " +
            "       COALESCE(CourtesyTitle, '') + ' ' + COALESCE(Surname, '') + ' ' + COALESCE(FirstName, '') + ' ' + COALESCE(OtherName, '') AS PayerName, " +
            "       PayerUtin AS UTIN, " +
            "       COALESCE(Address1, '') + ' ' + COALESCE(Address2, '') AS Address, " +
            "       Email, FENROTORTin, PhoneNo1 AS TelephoneNumber, " +
            "       Taxpayer.MerchantCode, Address.TownID, " +
            "       Address.LgaId, LgaName, " +
            "       'Ind' AS PayerType, " +
            "       NULL AS BusinessTypeId, " +
            "       NULL AS BusinessOwnshipID, " +
            "       'False' AS IsPramary, " +
            "       'False' AS IsParent, " +
            "       StaffNumber, " +
            "       NULL AS CACNumber, " +
            "       RegTypeCode, " +
            "       Address.RevenueOfficeID, " +
            "       RevenueOfficeName, " +
            "       DateCreated, " +
            "       TaxAgentReferenceNumber, " +
            "       FENROTORTin "+
            "FROM Registration.Taxpayer "+
            "LEFT JOIN Registration.Individualcontact ON Individualcontact.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber "+
            "LEFT JOIN Registration.Address ON Address.AddressID = Individualcontact.AddressID " +
            "LEFT JOIN Setting.Telephone ON Telephone.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber " +
            "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId " +
            "LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID " +
            "WHERE (PayerUtin = @PayerId OR FENROTORTin = @PayerId); "+

            "SELECT OrganizationName AS PayerName, " +
            "       TaxAgent.Email, " +
            "       TaxAgent.IsPramary, " +
            "       TaxAgent.IsParent, " +
            "       TaxAgent.BusinessTypeID AS BusinessTypeId, " +
            "       TaxAgent.BusinessOwnshipID AS BusinessOwnshipId, " +
            "       ContactPerson.Name AS ContactName, " +
            "       ContactPerson.Email AS ContactPersonEmail, " +
            "       TaxAgentTIN AS UTIN, " +
            "       COALESCE(Address1, '') + ' ' + COALESCE(Address2, '') AS Address, " +
            "       MobileLine AS TelephoneNumber, " +
            "       TaxAgent.MerchantCode, Address.TownID, " +
            "       Address.LgaId, LgaName, " +
            "       'org' AS PayerType, " +
            "       StaffNumber, " +
            "       RegistrationNumber AS CACNumber , " +
            "       RegTypeCode, " +
            "       Address.RevenueOfficeID, " +
            "       RevenueOfficeName, " +
            "       DateCreated, " +
            "       Organizatiocontact.TaxAgentReferenceNumber, " +
            "       FENROTORTin "+
            "FROM Registration.TaxAgent "+
            "LEFT JOIN Registration.Organizatiocontact ON Organizatiocontact.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber " +
            "LEFT JOIN Registration.ContactPerson ON ContactPerson.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber " +
            "LEFT JOIN Registration.Address ON Address.AddressID = Organizatiocontact.AddressID " +
            "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId " +
            "LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID "+
            "WHERE (TaxAgentTIN = @PayerId OR FENROTORTin = @PayerId); "+

            "SELECT PayerName, " +
            "       STIN AS UTIN, "+
            "       Address, " +
            "       ContactName, " +
            "       RegistrationNumber AS CACNumber, "+
            "       'False' AS IsPramary, "+
            "       'False' AS IsParent, "+
            "       Email, "+
            "       JTBTIN AS FENROTORTin, "+
            "       PhoneNumber AS TelephoneNumber, "+
            "       MerchantCode, "+
            "       NULL AS TownID, "+
            "       AdhocReg.LgaId, "+
            "       LgaName, "+
            "       'Adhoc' AS PayerType, "+
            "       0, NULL, "+
            "       'AD' AS RegTypeCode, "+
            "       NULL AS RevenueOfficeID, "+
            "       NULL AS RevenueOfficeName, "+
            "       NULL AS DateCreated, "+
            "       NULL AS TaxAgentReferenceNumber, "+
            "       NULL AS BusinessTypeId, "+
            "       BusinessOwnshipID AS BusinessOwnshipId " +
            "FROM Registration.AdhocReg "+
            "INNER JOIN Setting.LGA ON LGA.LgaId = AdhocReg.LgaId " +
            "WHERE (STIN = @PayerId OR JTBTIN = @PayerId);";

            // Same read order and precedence as the lookup above. The first row of the first set
            // is taken, now across both the UTIN and the FENROTORTin match.
            var cmd = new Dapper.CommandDefinition(query, new { PayerId = payerId });
            // The ad hoc statement matches on STIN or JTBTIN and returns JTBTIN under the
            // FENROTORTin name, so a FENROTOR number finds ad hoc payers as well.
            using var connection = _dapper.GetDbconnection(_appSettings.DefaultConnection);
            // Read the result sets
            using (var multi = await connection.QueryMultipleAsync(cmd))
            {
                // Read individual payer
                PayerInfoDto individualPayer = await multi.ReadFirstOrDefaultAsync<PayerInfoDto>();
                // Read agent payers
                IEnumerable<PayerInfoDto> agentPayer = await multi.ReadAsync<PayerInfoDto>();
                // Read adhoc payers
                IEnumerable<PayerInfoDto> adhoc = await multi.ReadAsync<PayerInfoDto>();
                // Check if there's an individual payer
                if (individualPayer != null)
                {
                    // Precedence does not depend on which column matched: an individual found by
                    // FENROTORTin is returned even when an organisation holds the same value as
                    // its TaxAgentTIN.
                    return individualPayer;
                }
                // Check if there are any agent payers
                else if (agentPayer.Any())
                {
                    // Return the first agent payer
                    return agentPayer.FirstOrDefault();
                }
                // Check if there are any adhoc payers
                else if (adhoc.Any())
                {
                    // Return the first adhoc payer
                    return adhoc.FirstOrDefault();
                }
            }
            // If no payer found, fall back to the payer info view
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("PayerId", payerId);
            // Reached only when all three sets are empty. It matches the view on either UTIN or
            // FENROTORTin, like the batch above.
            return await _dapper.GetAsync<PayerInfoDto>("SELECT * FROM [dbo].[vwPayerInfo] WHERE (UTIN = @PayerId OR FENROTORTin = @PayerId)", parameters, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
        }
        /// <summary>
        /// Registers an organisation and its access account in one save. Checks run in this order,
        /// and each failure returns StatusId -1 with a message: OTP found, OTP value equal, no
        /// taxpayer with the PayerUtin under this merchant, PayerUtin given, UTIN accepted by the
        /// validation service. A saved registration returns 1 with a RegistrationResponseDto, or -3
        /// when the mails fail. Concurrency conflicts are rethrown as InvalidOperationException,
        /// and other errors become -1.
        /// </summary>
        public async Task<MessageClass> ProcessCorporateRegistrationAsync(CorporatePayerRequest request, CancellationToken cancellationToken)
        {            
            MessageClass message = new MessageClass();
            try
            {
                var transactionOtp = await _otpService.GetTransactionOtpAsync(request.TransactionOtpCode!);

                if (transactionOtp == null)
                {
                    message.StatusId = -1;
                    message.StatusMessage = "Transaction OTP not found";
                    return message;
                }

                // Plain string inequality, so the comparison is ordinal and case-sensitive.
                if (transactionOtp.OtpValue != request.TransactionOtp)
                {
                    message.StatusId = -1;
                    message.StatusMessage = "Transaction OTP not Correct";
                    return message;
                }

                // Check for the taxpayer in the database
                Taxpayer taxpayer = await _context.Taxpayers
                    .Where(x => x.PayerUtin == request.PayerUtin && x.MerchantCode == _appSettings.MerchantCode)
                    .FirstOrDefaultAsync();

                // Runs before the empty-UTIN check below, so an empty PayerUtin is still looked up
                // first. Only a record under the configured merchant blocks registration.
                if (taxpayer != null && !string.IsNullOrEmpty(taxpayer.PayerUtin))
                {
                    message.StatusId = -1;
                    message.StatusMessage = $"A Payer exist with the UTIN {taxpayer.PayerUtin}. Thanks.";
                    return message;
                }

                string payerUtin = request.PayerUtin;
                if (string.IsNullOrEmpty(request.PayerUtin))
                {
                    message.StatusId = -1;
                    message.StatusMessage = "Payer UTIN is required as the company UTIN.";
                    return message;
                }

                // Verify the Payer UTIN
                var verifyPayerUtinResult = await _genericHttpClientHandlerService.ValidateUtinCommonHttpClientHandlerAsync("validUtin", payerUtin).ConfigureAwait(false);

                // The service status is compared as the decimal string of the enum value, and only
                // these two success codes let registration continue. No answer stops it too.
                if (verifyPayerUtinResult == null || (verifyPayerUtinResult.Status != ((int)ResponseStatusCodes.SUCCESSFUL_WITH_REFERENCE).ToString() && verifyPayerUtinResult.Status != ((int)ResponseStatusCodes.SUCCESSFUL_NO_REFERENCE).ToString()))
                {
                    message.StatusId = -1;
                    // Uses the service's own message when there is a result; otherwise it names
                    // the UTIN that could not be validated.
                    message.StatusMessage = verifyPayerUtinResult?.Message ?? "UTIN " + payerUtin + " could not be validated.";
                    return message;
                }

                DateTime? dateOfBirth = null, dateofIncorporation = null;

                // DateCreated from the validation service is normalised by FormatDobDate and must
                // then read exactly yyyy-MM-dd. Any other shape throws FormatException, which the
                // outer catch reports as StatusId -1.
                if (!string.IsNullOrEmpty(verifyPayerUtinResult.DateCreated))
                {
                    SharedFunction sharedFunction = new SharedFunction();
                    var stringToSplit = verifyPayerUtinResult.DateCreated;
                    stringToSplit = sharedFunction.FormatDobDate(stringToSplit);
                    dateofIncorporation = DateTime.ParseExact(stringToSplit, "yyyy-MM-dd", null);
                }

                // Dob must have at least three dash-separated parts, or the indexing throws and
                // the outer catch returns -1. The outer parts swap places around the converted
                // month: parts 07, X and 1985, with X converted to March, become "1985-March-07".
                // The "MMMM" pattern needs a full month name in the current culture for ParseExact
                // to succeed, and the rewritten value replaces Dob on the service result.
                if (!string.IsNullOrEmpty(verifyPayerUtinResult.Dob))
                {
                    SharedFunction sharedFunction = new SharedFunction();
                    var dt = verifyPayerUtinResult.Dob;
                    string month = dt!.Split('-')[1];
                    month = sharedFunction.GetMonthMyString(month);
                    verifyPayerUtinResult.Dob = $"{dt.Split('-')[2]}-{month}-{dt.Split("-")[0]}";
                    dateOfBirth = DateTime.ParseExact(verifyPayerUtinResult.Dob, "yyyy-MMMM-dd", null);
                }

                request.CompanyName = HelperUtilities.FormatName(request.CompanyName);

                // Set before either mapping, so any mapping of EmailAddress sees the contact
                // person's email.
                request.EmailAddress = request.ContactPersonEmail;

                //organization taxpayer
                string legacyRefNo = "";
                // Only a null check, so an empty string still generates an id. Otherwise the empty
                // string is stored as FenrotorTin and passed on as the FENROTOR number.
                if (request.SuperTaxAgentUtin != null)
                {
                    // The id is drawn from request.Email, not from the contact person or company
                    // email used elsewhere.
                    legacyRefNo = GeneratePayerId(request.Email);
                }
                var organzationTaxpayer = _mapper.Map<TaxAgent>(request);
                organzationTaxpayer.OrganizationName = request.CompanyName;
                organzationTaxpayer.DateOfIncorporation = dateofIncorporation;
                organzationTaxpayer.RegistrationNumber = verifyPayerUtinResult.CacNumber;
                // A non-numeric or missing BusinessOwnership gives a null ownership id rather than
                // an error.
                organzationTaxpayer.BusinessOwnshipId = int.TryParse(request.BusinessOwnership, out int ownerId) ? ownerId : (int?)null;
                // ApplyRequiredRegSettings later assigns this same value again.
                organzationTaxpayer.FENROTORTin = legacyRefNo;
                organzationTaxpayer.TinSource = "From Payer Etranzact Controller";
                organzationTaxpayer.WebConfigKey = _appSettings.MerchantCode;

                // The organisation TIN is request.Utin with TinCheckOrFormId appended as mapped; a
                // null TinCheckOrFormId appends nothing.
                organzationTaxpayer.TaxAgentTin = $"{request.Utin}{organzationTaxpayer.TinCheckOrFormId}";

                // Both request fields are overwritten before the Taxpayer mapping below, so the
                // access account and the document transfer use the suffixed TIN. Moving these
                // lines after Map<Taxpayer> would change the stored values.
                request.TaxAgentTin = organzationTaxpayer.TaxAgentTin;
                request.Utin = organzationTaxpayer.TaxAgentTin;

                // Taxpayer registration
                var individualTaxpayerForAccess = _mapper.Map<Taxpayer>(request);

                // Same rule as for the organisation: a non-numeric BusinessOwnership leaves the
                // ownership id null.
                individualTaxpayerForAccess.BusinessOwnshipId = int.TryParse(request.BusinessOwnership, out int parsedOwnerId) ? parsedOwnerId : null;

                // The access account's PayerUtin equals the organisation's TaxAgentTin. A payer
                // lookup on that TIN therefore finds this individual row first and reports
                // PayerType 'Ind'.
                individualTaxpayerForAccess!.PayerUtin = request.Utin;
                individualTaxpayerForAccess.DateOfBirth = dateOfBirth;
                // Replaces whatever email the mapping set with the company email.
                individualTaxpayerForAccess!.Email = request.CompanyEmail;

                // GenerateStaffId returns the bare number, and the parentheses are added here to
                // match the "(n)" form it scans for. With "(41)" as the highest stored number,
                // this gives "(42)".
                individualTaxpayerForAccess.StaffNumber = "(" + GenerateStaffId(_context) + ")";
                individualTaxpayerForAccess.TinSource = "From Payer Etranzact Controller";
                individualTaxpayerForAccess.WebConfigKey = _appSettings.MerchantCode;
                individualTaxpayerForAccess.MerchantCode = _appSettings.MerchantCode;
                individualTaxpayerForAccess.TaxAgentReferenceNumber = "";
                individualTaxpayerForAccess.Surname = request.Surname;
                individualTaxpayerForAccess.FirstName = request.FirstName;
                individualTaxpayerForAccess.OtherName = request.OtherName;
                individualTaxpayerForAccess.IsProfessional = true;

                // The contact person takes its name, phone and email from the mapped access
                // account, and its reference number from the mapped organisation.
                ContactPerson contactPerson = new ContactPerson
                {
                    Name = individualTaxpayerForAccess.OrganizationName,
                    MobileNo = individualTaxpayerForAccess.MobileLine,
                    Email = individualTaxpayerForAccess.Email,
                    IndividualCategory = Lookup.BusinessOwner,
                    TaxAgentReferenceNumber = organzationTaxpayer.TaxAgentReferenceNumber,
                    
                };

                contactPerson.RegistrationTypeCode = GetRegTypeCode(request.RegistrationType);
                
                contactPerson.TaxPayerReferenceNumber = _iDbContext.GetTaxPayerPk();
                
                contactPerson.IsProfessional = true;
                
                // Attached through the navigation list, so adding the TaxAgent to the context
                // below also adds this contact person.
                organzationTaxpayer.ContactPersons = new List<ContactPerson> { contactPerson };

                // Apply required setting
                await ApplyRequiredRegSettings(organzationTaxpayer, dbContext: _context, taxOfficeSuggestedAlgorithmBasedCode: request.RevenueOfficeId ?? 0, lgaId: request.LgaId, fenroTorTaxpayerNumber: legacyRefNo);

                //if registration is IndRetailerWithNoTIN type then transfer the cac doc
                //and create a cac doc copy for super tax agent registration, under the agent tin.
                if (request.RegistrationType.ToString().Equals(Lookup.TINApplicationType.GetDisplayDescription(), StringComparison.OrdinalIgnoreCase))
                {
                    // If no file carries DocumentRefNumber, the null file throws on the next line
                    // and the outer catch returns StatusId -1.
                    Domain.Entities.File file = await _context.FilesRepository.Where(x => x.RefNo == request.DocumentRefNumber).FirstOrDefaultAsync(cancellationToken);

                    file!.RefNo = request.TaxAgentTin;
                    file.FileName = _context.GetFilePk() + file.FileName;
                    _context.FilesRepository.Update(file);
                    // This save runs before the registration is saved, so the renamed file stays
                    // stored even if the later save fails.
                    _context.SaveChanges();

                    // The copy shares the bytes, type and document of the original, takes a new
                    // FileId and the already prefixed file name, and is saved with the
                    // registration.
                    Domain.Entities.File? tp_file = new Domain.Entities.File
                    {
                        ByteData = file.ByteData,
                        CreatedBy = file.CreatedBy,
                        FileTypeId = file.FileTypeId,
                        DocumentId = file.DocumentId,
                        Caption = request.TaxAgentTin,
                        DateCreated = DateTime.Now,
                        RefNo = request.TaxAgentTin,
                        IsActive = true,
                        FileId = _context.GetFilePk(),
                        Ext = file.Ext,
                        FileName = file.FileName,
                    };

                    _context.FilesRepository.Add(tp_file);


                    // Links the submitted document reference to the original file's id under the
                    // new agent TIN.
                    var DrRecord = new DocumentReupload { FileId = request.DocumentRefNumber, Fileid2 = file.FileId, TaxAgentTin = request.TaxAgentTin, CreatedDate = System.DateTime.Now, UpdatedDate = System.DateTime.Now };
                    _context.DocumentReuploads.Add(DrRecord);
                }

                // Save changes
                try
                {
                    // Auditing is off only around these adds and the save. On a DbUpdateException
                    // it is turned back on before the exception is rethrown.
                    await _context.DisableAudit();

                    _context.TaxAgents.Add(organzationTaxpayer);

                    _context.Taxpayers.Add(individualTaxpayerForAccess);
                    // One save writes the TaxAgent with its contact person, the access-account
                    // Taxpayer and, when present, the file copy and reupload record.
                    _context.SaveChanges();
                    await _context.EnableAudit();
                }
                catch (DbUpdateException excep)
                {
                    await _context.EnableAudit();
                    throw new InvalidOperationException("DbUpdateException occurred while doing taxpayer registration. " + excep.GetFullMessage());
                }

                // Registration notification mails
                (bool isSuccessful, string? ErrorMsg) response = await HelperUtilities.SendCorporateRegistrationMailsAsync(organzationTaxpayer, individualTaxpayerForAccess, _appSettings, _emailService);

                if (!response.isSuccessful)
                {
                    // -3 tells the caller the registration is stored and active but the
                    // notification mails were not sent; ErrorMsg is placed in Message.
                    message.StatusId = -3;
                    message.StatusMessage = " Transaction Successful but mail notification not sent. Business registration complete and activated.";
                    message.Message = response.ErrorMsg;
                    _logger.LogError($" Transaction Successful but mail notification not sent. Business registration complete and activated. {response.ErrorMsg}");
                }
                else
                {
                    // A fresh MessageClass replaces the one built so far. It carries the response
                    // record built from both saved entities.
                    message = new MessageClass
                    {
                        StatusId = 1,
                        StatusMessage = "Transaction Successful. Registration complete and activated.",
                        RecordResponseObject = CreateMessageObject(organzationTaxpayer, individualTaxpayerForAccess)
                    };
                }
            }
            catch (DbUpdateConcurrencyException ex)
            {
                // Concurrency conflicts escape as InvalidOperationException with the full message
                // instead of a status.
                throw new InvalidOperationException("DbUpdateConcurrencyException occurred while registering Corporate Payer. " + ex.GetFullMessage());
            }
            catch (Exception excpMain)
            {
                // Any other failure is logged with the serialised request and the request URL,
                // then returned as StatusId -1 with the exception message.
                string MainExceptionMessage = excpMain.Output();
                var requestString = JsonConvert.SerializeObject(request);
                _logger.LogError(MainExceptionMessage, "ProcessCorporateRegistrationAsync failed", requestString, "ApplicationPath " + _path);
                message.StatusId = -1;
                message.StatusMessage = excpMain.Message;
                message.RecordResponseObject = message.StatusMessage;
            }

            return message;
        }    

        /// <summary>
        /// Generates a 10-digit payer id, the form of a FENROTOR number, that no stored or pending
        /// tax agent or taxpayer holds as FENROTORTin. The digits are drawn from the email, so an
        /// email gives the same first candidate each time; a blank email draws them at random.
        /// </summary>
        private string GeneratePayerId(string email)
        {
            string seed = string.IsNullOrWhiteSpace(email) ? Guid.NewGuid().ToString("N") : email.Trim().ToLowerInvariant();
            // There is no attempt limit: the loop ends only when a free id is found, and each
            // attempt hashes a new suffix.
            for (int attempt = 0; ; attempt++)
            {
                byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes($"{seed}|{attempt}"));
                // The first eight hash bytes, read as an unsigned number and reduced modulo
                // 9,000,000,000, give 0 to 8,999,999,999. Adding 1,000,000,000 yields
                // 1,000,000,000 to 9,999,999,999, always ten digits; a remainder of 123 gives
                // "1000000123".
                string payerId = (1000000000UL + BitConverter.ToUInt64(hash, 0) % 9000000000UL).ToString();

                // Tracked entities are checked as well as stored rows, so ids of records added to
                // this context but not yet saved count as taken.
                bool inUse = _context.TaxAgents.Local.Any(x => x.FENROTORTin == payerId)
                    || _context.Taxpayers.Local.Any(x => x.FENROTORTin == payerId)
                    || _context.TaxAgents.AsNoTracking().Any(x => x.FENROTORTin == payerId)
                    || _context.Taxpayers.AsNoTracking().Any(x => x.FENROTORTin == payerId);
                if (!inUse)
                {
                    return payerId;
                }
            }
        }

        /// <summary>
        /// Returns the next generated staff id: one more than the highest number among the stored
        /// or pending taxpayers' staff numbers of the form "(n)", starting at 1.
        /// </summary>
        private static string GenerateStaffId(ApplicationDbContext dbContext)
        {
            // Stored numbers starting with "(" are loaded into memory and joined with the staff
            // numbers of tracked taxpayers, which may be null.
            IEnumerable<string> staffNumbers = dbContext.Taxpayers.AsNoTracking()
                .Where(x => x.StaffNumber != null && x.StaffNumber.StartsWith("("))
                .Select(x => x.StaffNumber)
                .ToList()
                .Concat(dbContext.Taxpayers.Local.Select(x => x.StaffNumber));

            long highest = 0;
            foreach (string staffNumber in staffNumbers)
            {
                // Only values wrapped in parentheses with a whole number inside count. "(7)",
                // "(12)" and "(x)" give 12, while "()" or "(12" are skipped.
                if (staffNumber != null && staffNumber.StartsWith("(") && staffNumber.EndsWith(")")
                    && long.TryParse(staffNumber.Substring(1, staffNumber.Length - 2), out long number) && number > highest)
                {
                    highest = number;
                }
            }

            // With no usable number the result is "1"; the caller adds the parentheses.
            return (highest + 1).ToString();
        }

        /// <summary>
        /// Returns the RegTypeCode of the registration type the value names (by RegType or by the
        /// code itself), or null when no registration type matches.
        /// </summary>
        private string GetRegTypeCode(string registrationType)
        {
            // A null or blank type returns null without a query.
            if (string.IsNullOrWhiteSpace(registrationType))
            {
                return null;
            }

            string value = registrationType.Trim();
            // Matches either the name or the code after trimming, so passing an existing code
            // returns that code; no match gives null.
            return _context.RegistrationType
                .Where(x => x.RegType == value || x.RegTypeCode == value)
                .Select(x => x.RegTypeCode)
                .FirstOrDefault();
        }

        /// <summary>
        /// Applies the settings a new corporate registration needs before it is saved: the revenue
        /// office (the suggested one when it exists for the merchant, otherwise the office most
        /// addresses in the LGA are filed under, otherwise the configured default), the merchant
        /// code, the FENROTOR number, the creation date and the active flag.
        /// </summary>
        private async Task ApplyRequiredRegSettings(TaxAgent taxAgent, ApplicationDbContext dbContext, int taxOfficeSuggestedAlgorithmBasedCode, int? lgaId, string fenroTorTaxpayerNumber)
        {
            RevenueOffice revenueOffice = null;
            // Zero or a negative code means no suggestion and skips this lookup. A suggested
            // office that belongs to another merchant is not used.
            if (taxOfficeSuggestedAlgorithmBasedCode > 0)
            {
                revenueOffice = await dbContext.RevenueOffices
                    .FirstOrDefaultAsync(x => x.RevenueOfficeId == taxOfficeSuggestedAlgorithmBasedCode && x.MerchantCode == _appSettings.MerchantCode);
            }

            if (revenueOffice == null && lgaId.HasValue)
            {
                // Among addresses in the LGA that have an office, picks the office id used most
                // often: offices 3, 3 and 5 give 3.
                int? lgaOfficeId = await dbContext.Addresss
                    .Where(x => x.LgaId == lgaId && x.RevenueOfficeID != null)
                    .GroupBy(x => x.RevenueOfficeID)
                    .OrderByDescending(x => x.Count())
                    .Select(x => x.Key)
                    .FirstOrDefaultAsync();
                if (lgaOfficeId.HasValue)
                {
                    // The LGA's office must also belong to the configured merchant; otherwise the
                    // default below is used.
                    revenueOffice = await dbContext.RevenueOffices
                        .FirstOrDefaultAsync(x => x.RevenueOfficeId == lgaOfficeId.Value && x.MerchantCode == _appSettings.MerchantCode);
                }
            }

            if (revenueOffice == null)
            {
                // The default office is looked up without a merchant filter. Its id is stored even
                // when no office with that id exists, which leaves RevenueOfficeName null.
                int defaultOfficeId = Convert.ToInt32(_appSettings.DefaultRevenueOfficeId);
                revenueOffice = await dbContext.RevenueOffices.FirstOrDefaultAsync(x => x.RevenueOfficeId == defaultOfficeId);
                taxAgent.RevenueOfficeId = defaultOfficeId;
            }
            else
            {
                // A found office, whether suggested or taken from the LGA, supplies both the id
                // and the name.
                taxAgent.RevenueOfficeId = revenueOffice.RevenueOfficeId;
            }

            taxAgent.RevenueOfficeName = revenueOffice?.RevenueOfficeName;
            taxAgent.MerchantCode = _appSettings.MerchantCode;
            taxAgent.FENROTORTin = fenroTorTaxpayerNumber;
            // Local server time.
            taxAgent.Datecreated = DateTime.Now;
            taxAgent.IsActive = true;
        }

        /// <summary>
        /// The record returned with a successful corporate registration: the organisation's S-TIN
        /// and name, its revenue office, and the access account's reference number, name, phone
        /// and email.
        /// </summary>
        private static RegistrationResponseDto CreateMessageObject(TaxAgent organisation, Taxpayer individual)
        {
            // TaxpayerName skips blank name parts: surname Ade, no first name and other name Ola
            // give "Ade Ola" with one space. A missing RevenueOfficeId is returned as 0.
            return new RegistrationResponseDto
            {
                STIN = organisation.TaxAgentTin,
                Name = organisation.OrganizationName,
                TaxpayerId = individual.TaxPayerReferenceNumber,
                TaxpayerName = string.Join(" ", new[] { individual.Surname, individual.FirstName, individual.OtherName }.Where(x => !string.IsNullOrWhiteSpace(x))),
                Telephoneno = individual.MobileLine,
                Email = individual.Email,
                City = organisation.City,
                RevenueOfficeId = organisation.RevenueOfficeId ?? 0,
                RevenueOfficeName = organisation.RevenueOfficeName
            };
        }
        #endregion



    }

}
