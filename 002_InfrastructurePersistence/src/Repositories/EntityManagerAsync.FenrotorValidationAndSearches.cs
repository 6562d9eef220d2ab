/*
 * Reads normalisation totals, payment rows, annual returns and mapped payer records through
 * Dapper, each against its own configured connection and scoped to the merchant code in settings.
 * It also validates a FENROTOR TIN against the local tables and a remote portal, searches
 * taxpayers and agents through the EF context, and runs stored procedures for self-service
 * updates, audit inserts and agent clean-up. Each read method wraps its rows in a Response whose
 * Succeeded is true only when rows came back. ValidatePayerFENROTORAsync forwards to the private
 * validator with full validation on, which can call ValidateWithTaxPayerName for a name search.
 * GetRegisterStaff combines merger rows with one GetValidatePayerTinRecord lookup per row.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Dtos.TaxAgent;
using Application.Enums;
using Application.Exceptions;
using Application.Interfaces;
using Application.Queries;
using Application.Requests;
using AutoMapper;
using Dapper;
using DevExtreme.AspNet.Data;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Infrastructure.Shared.ApiNegotiator;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using TaxAgentMergerEntity = Domain.Entities.TaxAgents.TaxAgentMergerEntity;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        ///  Get details a normalization summary details
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<Response<List<AgentTransactionDto>>> GetNormalizationSummaryDetailsAsync(GetNormalizationSummaryQuery request, CancellationToken cancellationToken)
        {
            var mainAgentUtin = request.MainAgentUtin;
            var response = new Response<List<AgentTransactionDto>>();

            // Aggregates one payer's normalisation requests into a single row, because the UTIN
            // filter plus GROUP BY PayerUtin leaves one group. For example, three requests of 100,
            // 200 and 50 give RecordCount 3 and TotalAmount 350; with no matching rows the list is
            // empty.
            var query = $"SELECT DISTINCT PayerUtin AS AgentUtin, COUNT(PaymentRefNumber) AS RecordCount, SUM(PaymentAmount) AS TotalAmount " +
                $" FROM [Normalisation].[NormalisationRequest] WHERE PayerUtin = @MainAgentUtin AND MerchantCode = @MerchantCode AND PayerType = 2 " +
                $"GROUP BY PayerUtin ";
            // Values go in as bound parameters, not into the SQL text. The merchant code comes
            // from settings, so callers can only see their configured merchant's rows.
            var dbparams = new DynamicParameters();
            dbparams.Add("@MainAgentUtin", mainAgentUtin, DbType.String);
            dbparams.Add("@MerchantCode", _appSettings.MerchantCode, DbType.String);
            var normalizationSummaryDetails = await _dapper.GetAllAsync<AgentTransactionDto>(query, dbparams, commandType: CommandType.Text, _appSettings.PaymentNormalisationsConnection);
            // Data is set to the list as returned even when it is empty, so callers get an empty
            // list together with Succeeded false and the "No record found!" message.
            response.Succeeded = normalizationSummaryDetails.Any();
            response.Data = normalizationSummaryDetails;
            response.Message = normalizationSummaryDetails.Any() ? "Record retrieved" : "No record found!";
            return response;
        }

        public async Task<Response<List<NormalizationDTO>>> GetAgentNormalizationDetailsAsync(GetAgentNormalizationQuery request, CancellationToken cancellationToken)
        {
            var mainAgentUtin = request.MainAgentUtin;
            var response = new Response<List<NormalizationDTO>>();

            // Lists individual payment rows rather than totals. DISTINCT and GROUP BY over every
            // selected column collapse rows that match in all eight columns, so two requests
            // identical in those columns appear once.
            var query = $"SELECT DISTINCT PayerUtin AS AgentUtin, PayerName, PaymentName, PaymentDate, PaymentRefNumber, PaymentAmount, RevenueCode, RevenueName " +
                $" FROM [Normalisation].[NormalisationRequest] WHERE PayerUtin = @MainAgentUtin AND MerchantCode = @MerchantCode AND PayerType = 2 " +
                $"GROUP BY PayerUtin, PayerName, PaymentName, PaymentDate, PaymentRefNumber, PaymentAmount, RevenueCode, RevenueName ";
            var dbparams = new DynamicParameters();
            dbparams.Add("@MainAgentUtin", mainAgentUtin, DbType.String);
            dbparams.Add("@MerchantCode", _appSettings.MerchantCode, DbType.String);
            var normalizationDetails = await _dapper.GetAllAsync<NormalizationDTO>(query, dbparams, commandType: CommandType.Text, _appSettings.PaymentNormalisationsConnection);
            response.Succeeded = normalizationDetails.Any();
            response.Data = normalizationDetails;
            response.Message = normalizationDetails.Any() ? "Record retrieved" : "No record found!";
            return response;
        }


        /// <summary>
        /// Get annual return details for an agent
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<Response<List<AnnualReturnDto>>> GetAgentAnnualReturnDetailsAsync(GetAgentAnnualReturnQuery request, CancellationToken cancellationToken)
        {
            var mainAgentUtin = request.MainAgentUtin;
            var year = request.Year;
            var response = new Response<List<AnnualReturnDto>>();

            // Links annual returns to the merchant by MerchantId and to the tax agent by reference
            // number. It keeps only non-deleted rows for the requested year. PayerName is Surname
            // and Othernames joined with no separator, so "Ade" and "Bola" give "AdeBola". Under
            // SQL Server's default settings, a NULL in either part makes the whole name NULL. Rows
            // are sorted by that joined name.
            var query = $"SELECT DISTINCT c.TaxAgentUtin AS AgentUtin, a.Utin AS PayerUtin, (a.Surname + a.Othernames) AS PayerName, a.GrossIncome, a.TaxPayable " +
            $" FROM [Paye].[EmployeeAnnualReturns] a INNER JOIN Configuration.Merchant b ON b.MerchantId = a.MerchantId INNER JOIN Registration.TaxAgent c ON " +
            $"c.TaxAgentReferenceNumber = a.TaxAgentReferenceNumber WHERE c.TaxAgentUtin = @MainAgentUtin AND b.MerchantCode = @MerchantCode AND" +
            $" a.IsDeleted = 0 AND a.Year = @Year GROUP BY c.TaxAgentUtin, a.GrossIncome, a.TaxPayable, a.Surname, a.Othernames, a.Utin ORDER BY " +
            $"(a.Surname + a.Othernames) ";
            var dbparams = new DynamicParameters();
            dbparams.Add("@MainAgentUtin", mainAgentUtin, DbType.String);
            dbparams.Add("@MerchantCode", _appSettings.MerchantCode, DbType.String);
            // Year is bound as a string whatever its type on the query object, leaving the
            // database to compare it with a.Year.
            dbparams.Add("@Year", year, DbType.String);
            // This query runs on TaxSmartSuiteNewConnection, not the normalisation connection used
            // by the two methods above.
            var annualReturnDetails = await _dapper.GetAllAsync<AnnualReturnDto>(query, dbparams, commandType: CommandType.Text, _appSettings.TaxSmartSuiteNewConnection);
            response.Succeeded = annualReturnDetails.Any();
            response.Data = annualReturnDetails;
            response.Message = annualReturnDetails.Any() ? "Record retrieved" : "No record found!";
            return response;
        }

        public async Task<Response<List<MappedPayerRecordDto>>> GetMappedPayerRecordsAsync(GetMappedPayerRecordQuery request)
        {

            var response = new Response<List<MappedPayerRecordDto>>();
            var dbparams = new DynamicParameters();
            dbparams.Add("@MerchantCode", _appSettings.MerchantCode, DbType.String);
            // The rows come entirely from the stored procedure, which receives only the merchant
            // code from settings.
            var result =
                await _dapper.GetAllAsync<MappedPayerRecordDto>("[dbo].[spGetMappedPayerRecordCentralRegistration]",
                    dbparams,
                    commandType: CommandType.StoredProcedure, _appSettings.CMBSConnection);

            response.Succeeded = result.Any();
            response.Data = result;
            response.Message = result.Any() ? "Record retrieved" : "No record found!";

            return response;

        }
        /// <summary>
        /// Copies the command's name fields into the DTO and sets IsFullValidation to true. The
        /// validator's required-name checks and name comparisons therefore run, instead of the
        /// early success it returns after a positive portal lookup when full validation is off.
        /// </summary>
        public async Task<Response<PayerDetails>> ValidatePayerFENROTORAsync(ValidateFENROTORCommand request)
        {
            return await ValidatePayerFENROTORTinAsync(new ValidateFenrotorTinDto()
            {
                PayerType = request.PayerType,
                FENROTOR = request.FENROTOR,
                FirstName = request.FirstName,
                LastName = request.LastName,
                OtherName = request.OtherName,
                OrganisationName = request.OrganisationName,
                IsFullValidation = true
            });
        }
        public async Task<Response<ViewTaxPayerDto>> GetSearchPayerRecordAsync(SearchParameters searchParameters)
        {
            // Succeeded and Data are only set on a hit; a miss leaves them at their defaults and
            // sets Message.
            var response = new Response<ViewTaxPayerDto>();
            // If several taxpayers share a FENROTORTin, FirstOrDefault returns whichever row the
            // database yields first. When none is found, Data stays null and Succeeded stays
            // false.
            var taxPayerResult = await _context.Taxpayers.FirstOrDefaultAsync(_ => _.FENROTORTin == searchParameters.FENROTORTin);
            if (taxPayerResult != null)
            {
                // Only names, state, local-government and phone fields are copied; other taxpayer
                // columns do not reach the caller.
                var tPayerVm = new ViewTaxPayerDto
                {
                    FirstName = taxPayerResult.FirstName,
                    Surname = taxPayerResult.Surname,
                    OtherNames = taxPayerResult.OtherName,
                    CorporateName = taxPayerResult.CorporateName,
                    BranchState = taxPayerResult.BranchState,
                    HeadOfficeState = taxPayerResult.HeadOfficeState,
                    LocalGovernmentHeadOffice = taxPayerResult.LocalGovernmentHeadOffice,
                    LocalGovernmentBranch = taxPayerResult.LocalGovernmentBranch,
                    PhoneNo = taxPayerResult.PhoneNo
                };
                response.Succeeded = true;

                response.Data = tPayerVm;
            }
            else
            {
                response.Message = $"We could not not find any record for TIN " + searchParameters.FENROTORTin;
            }

            return response;
        }
        /// <summary>
        /// Checks run in a fixed order. First the agent duplicate check, then the required-name
        /// checks, then the local taxpayer lookup or the portal lookup for the payer type, and
        /// finally the default response code. Data starts as an empty PayerDetails so the early
        /// paths can set ResponseCode without a null check. Successful portal paths replace it with
        /// the portal's own PayerDetails.
        /// </summary>
        private async Task<Response<PayerDetails>> ValidatePayerFENROTORTinAsync(ValidateFenrotorTinDto request)
        {
            var response = new Response<PayerDetails>() { Data = new PayerDetails() };

            // Validate FENROTOR for Tax Agent
            var isRegistered = false;
            // Only tax agents are checked against the local TaxAgents table here; taxpayers are
            // checked later against Taxpayers. A registered agent returns with Succeeded false and
            // no response code.
            if (request.PayerType == PayerType.TaxAgent)
                isRegistered = await _context.TaxAgents.AnyAsync(x => x.FENROTORTin == request.FENROTOR);

            if (isRegistered)
            {
                response.Message = $"FenrotorTin {request.FENROTOR} in this request already registered.";
                return response;
            }

            // Validate PayerType cannot be null
            if (request.PayerType == PayerType.Taxpayer && (string.IsNullOrWhiteSpace(request.FirstName) || string.IsNullOrWhiteSpace(request.LastName)) && request.IsFullValidation)
            {
                response.Message = $"FirstName and LastName are required field.";
                return response;
            }

            // Under full validation an agent needs a non-blank organisation name. This guarantees
            // OrganisationName is set before it is trimmed in the agent comparison further down.
            if (request.PayerType == PayerType.TaxAgent && string.IsNullOrWhiteSpace(request.OrganisationName) && request.IsFullValidation)
            {
                response.Message = $"Organization name is required.";
                return response;
            }

            // Validate Taxpayer
            if (request.PayerType == PayerType.Taxpayer)
            {
                var searchPayer = new List<SearchPayerResponseDto>();
                // A local taxpayer with this TIN short-circuits the portal call, and both outcomes
                // return before the final default code. With an email on file the result is
                // Succeeded true, code "01" and the email passed through MaskEmail. Without one it
                // is Succeeded false and code "00".
                var localSearch = await _context.Taxpayers.FirstOrDefaultAsync(x => x.FENROTORTin == request.FENROTOR);
                if (localSearch != null)
                {
                    if (!string.IsNullOrWhiteSpace(localSearch.Email))
                    {
                        response.Succeeded = true;
                        response.Message = $"This TIN is already registered with this email address - {MaskEmail(localSearch.Email)}, confirm if the email belong to you or kindly visit the tax office for further assistance.";
                        response.Data.ResponseCode = "01";
                        return response;
                    }
                    response.Message = "This TIN is already registered. Please visit the tax office for further assistance.";
                    response.Data.ResponseCode = "00";
                    return response;

                }


                // The URL is the portal base setting, then this path, then the TIN, joined with no
                // separator added. The base setting therefore has to end with its own slash.
                var uri = $"Individual/FENROTORVerificationIndividualRecord/";
                var result = await _genericHttpClientHandlerService.GetAsync<JTBAPIResponseDto>($"{_appSettings.FENROTORPortalUrl}{uri}{request.FENROTOR}", "", null);

                // With full validation off, a successful lookup is enough. The method returns with
                // the empty PayerDetails and no response code, because it leaves before the
                // default-code step.
                if (result != null && result.Succeeded && !request.IsFullValidation)
                {
                    response.Succeeded = true;
                    response.Message = $"Validation was successful for provided Fenrotor - {request.FENROTOR}";
                    return response;
                }

                if (result != null && result.Succeeded)
                {
                    // First and last names are compared trimmed and case-insensitively. Both are
                    // set here, as full validation refuses a request without either.
                    if (String.Equals(result.Data.First_Name?.Trim(), request.FirstName?.Trim(), StringComparison.OrdinalIgnoreCase) &&
                    String.Equals(result.Data.Last_Name?.Trim(), request.LastName?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        // Two ways to match the middle name. Both sides blank counts as a match.
                        // Otherwise both must be non-null and equal after trimming and
                        // upper-casing, so "ngozi" matches " NGOZI ". A blank OtherName against a
                        // non-blank Middle_Name falls to the mismatch branch.
                        if (string.IsNullOrWhiteSpace(request.OtherName) && string.IsNullOrWhiteSpace(result.Data.Middle_Name))
                        {
                            response.Succeeded = true;
                            response.Message = $"Validation was successful for provided Fenrotor - {request.FENROTOR}";
                            result.Data.PayerType = (int)request.PayerType;
                            // The portal's PayerDetails replaces the empty one, so the response
                            // carries the verified record with the caller's payer type.
                            response.Data = result.Data;
                            result.Data.PayerType = (int)request.PayerType;
                            // Searches the portal by full name. If that finds any records they are
                            // attached with code "02"; otherwise the final step assigns "03".
                            searchPayer = await ValidateWithTaxPayerName(request, searchPayer);
                            if (searchPayer.Any())
                            {
                                response.Data.TaxPayerRecords = searchPayer;
                                response.Data.ResponseCode = "02";
                            }
                        }
                        else if (request.OtherName != null && result.Data.Middle_Name != null &&
                                 result.Data.Middle_Name.Trim().ToUpper().Equals(request.OtherName.Trim().ToUpper()))
                        {
                            response.Succeeded = true;
                            response.Message = $"Validation was successful for provided Fenrotor - {request.FENROTOR}";
                            response.Data = result.Data;

                            result.Data.PayerType = (int)request.PayerType;
                            searchPayer = await ValidateWithTaxPayerName(request, searchPayer);
                            if (searchPayer.Any())
                            {
                                response.Data.TaxPayerRecords = searchPayer;
                                response.Data.ResponseCode = "02";
                            }
                        }
                        else
                        {
                            // Middle-name mismatch: Succeeded stays false, so no default code is
                            // set. The portal record is still returned with the payer type so the
                            // caller can show what the portal holds.
                            response.Message = "Name difference in STIN & Tax ID, kindly contact the nearest IRS office to resolve the difference.";
                            if (result.Data != null)
                            {
                                response.Data = result.Data;
                                response.Data.PayerType = (int)request.PayerType;
                            }
                        }
                    }
                    else
                    {
                        // First or last name differ: the portal record is still returned, if
                        // present, with Succeeded false.
                        response.Message = "Validation failed for provided Fenrotor " + request.FENROTOR + ", kindly review the provided details and try again.";

                        if (result.Data != null)
                        {
                            response.Data = result.Data;
                            response.Data.PayerType = (int)request.PayerType;
                        }

                    }
                }
                else
                {
                    // Covers a null portal result and an unsuccessful lookup alike. The
                    // null-conditional access guards the null result.
                    response.Message = "Validation failed for provided Fenrotor " + request.FENROTOR + ", kindly review the provided details and try again.";
                    if (result?.Data != null)
                    {
                        response.Data = result.Data;
                        response.Data.PayerType = (int)request.PayerType;
                    }
                }
            }

            // Validate TaxAgent
            else if (request.PayerType == PayerType.TaxAgent)
            {
                // Agents are looked up through the non-individual endpoint, built the same way as
                // the individual URL.
                var uri = $"NonIndividual/INT/VerificationNonIndividualDetails/";
                var result = await _genericHttpClientHandlerService.GetAsync<JTBAPIResponseDto>($"{_appSettings.FENROTORPortalUrl}{uri}{request.FENROTOR}", "", null);

                if (result != null && result.Succeeded && !request.IsFullValidation)
                {
                    response.Succeeded = true;
                    response.Message = $"Validation was successful for provided Fenrotor - {request.FENROTOR}";
                    return response;
                }

                // The organisation name is compared after trimming but case-sensitively, so "Acme
                // Ltd" against "ACME LTD" fails. When the lookup failed, the earlier conditions
                // short-circuit before either name is touched.
                if (result != null && result.Succeeded && result.Data.RegisteredName.Trim().Equals(request.OrganisationName.Trim()))
                {
                    response.Succeeded = true;
                    response.Message = $"Validation was successful for Fenrotor - {request.FENROTOR}.";
                    response.Data = result.Data;
                    result.Data.PayerType = (int)request.PayerType;
                }
                else
                {
                    // The same name-difference message is used whether the lookup failed or the
                    // names differ.
                    response.Message = $"Name difference in STIN & Tax ID, kindly contact the nearest IRS office to resolve the difference.";
                    if (result?.Data != null)
                    {
                        response.Data = result.Data;
                        response.Data.PayerType = (int)request.PayerType;
                    }
                }


            }
            else
            {
                // Any payer type other than Taxpayer or TaxAgent ends here with Succeeded false.
                response.Message = $"System failed to validate FENROTOR - {request.FENROTOR} provided, kindly review and try again.";
            }

            // Success paths that reach this point without their own code get "03". Examples are an
            // individual match with no name-search hits and an agent name match. Paths that
            // returned earlier keep whatever code they set, including none.
            if (response.Data.ResponseCode == null && response.Succeeded)
            {
                response.Data.ResponseCode = "03";
            }
            return response;
        }
        public async Task<Response<ViewTaxAgentDto>> SearchAgentRecordAsync(SearchParameters searchParameters)
        {
            var response = new Response<ViewTaxAgentDto>();
            // If several agents share the TIN, whichever row the database yields first is used; a
            // miss leaves Succeeded false.
            var taxAgentResult = await _context.TaxAgents.FirstOrDefaultAsync(_ => _.FENROTORTin == searchParameters.FENROTORTin);
            if (taxAgentResult != null)
            {
                // Flag is always the literal "1" on a found agent. Every other field is copied
                // from the agent row.
                var agentVm = new ViewTaxAgentDto
                {
                    TaxAgentUtin = taxAgentResult.FENROTORTin,
                    CACNumber = taxAgentResult.CACNumber,
                    ChartedNumber = taxAgentResult.ChartedNumber,
                    CorporateName = taxAgentResult.CorporateName,
                    OfficeAddress = taxAgentResult.OfficeAddress,
                    IsBelradorAgent = taxAgentResult.IsBelradorAgent,
                    PhoneNo = taxAgentResult.PhoneNo,
                    MobileNo = taxAgentResult.MobileNo,
                    Email = taxAgentResult.Email,
                    IsActive = taxAgentResult.IsActive,
                    TaxAgentReferenceNumber = taxAgentResult.TaxAgentReferenceNumber,
                    TaxOffice = taxAgentResult.TaxOffice,
                    Flag = "1"
                };
                response.Succeeded = true;

                response.Data = agentVm;
            }
            else
            {
                response.Message = $"We could not not find any record for TIN " + searchParameters.FENROTORTin;
            }

            return response;
        }

        public async Task<List<ViewTaxPayerDto>> GetRegisterStaff(string taxAgentUtin)
        {
            // Staff are every TaxpayerMergers row for the agent. Rows without a FENROTOR are skipped,
            // so the result can be shorter than the row count.
            var registeredStaff = await _context.TaxpayerMergers.Where(_ => _.TaxAgentUtin == taxAgentUtin).ToListAsync();
            var staffDto = new List<ViewTaxPayerDto>();
            if (registeredStaff.Any())
            {
                // The lookups run synchronously inside ForEach, one database query per merger row.
                // A long staff list therefore costs one round trip per member.
                registeredStaff.ForEach(_ =>
                {
                    if (_.FENROTOR == null)
                        return;
                    // Each staff member's details come from the taxpayer holding the FENROTOR, not
                    // from the merger row. Only the FENROTOR from the row is used.
                    var validPayerTin = GetValidatePayerTinRecord(_.FENROTOR);
                    // When no taxpayer holds the FENROTOR, the fallback record fills only PayerTIN
                    // and leaves every other field null, but the entry is still added.
                    staffDto.Add(new ViewTaxPayerDto
                    {
                        CorporateName = validPayerTin.CorporateName,
                        Surname = validPayerTin.Surname,
                        OtherNames = validPayerTin.OtherNames,
                        FirstName = validPayerTin.FirstName,
                        EmailAddress = validPayerTin.Email,
                        EmployeeRegNumber = validPayerTin.EmployeeRegNumber,
                        CompanyLocalGovernmentOfOperation = validPayerTin.CompanyLocalGovernmentOfOperation,
                        CompanyLocalGovernmentOfOperationCode = validPayerTin.CompanyLocalGovernmentOfOperationCode,
                        BranchState = validPayerTin.BranchState,
                        HeadOfficeState = validPayerTin.HeadOfficeState,
                        LocalGovernmentHeadOffice = validPayerTin.LocalGovernmentHeadOffice,
                        LocalGovernmentBranch = validPayerTin.LocalGovernmentBranch,
                        PhoneNo = validPayerTin.PhoneNo,
                        MobileNo = validPayerTin.MobileNo,
                        PayerTIN = validPayerTin.FENROTORTin,
                        TaxAgentReferenceNumber = validPayerTin.TaxAgentReferenceNumber,
                        TaxPayerReferenceNumber = validPayerTin.TaxPayerReferenceNumber
                    });
                });
                // Both returns yield the same list, which is empty when the agent has no merger
                // rows.
                return staffDto;
            }

            return staffDto;
        }

        /// <summary>
        /// The registered details of the taxpayer holding the FENROTOR TIN, with the taxpayer's LGA
        /// as the local government of operation. When no taxpayer holds it, only FENROTORTin is set.
        /// </summary>
        private ValidPayerTinRecord GetValidatePayerTinRecord(string fenrotorTin)
        {
            // The group join with DefaultIfEmpty makes this a left join. A payer with no matching
            // LGA is still returned, with the LGA name and code left null. The query runs
            // synchronously and takes the first matching payer.
            var record = (from payer in _context.Taxpayers.AsNoTracking()
                          where payer.FENROTORTin == fenrotorTin
                          join lga in _context.Lgas on payer.LgaId equals lga.LgaId into lgas
                          from lga in lgas.DefaultIfEmpty()
                          select new ValidPayerTinRecord
                          {
                              CorporateName = payer.CorporateName,
                              Surname = payer.Surname,
                              OtherNames = payer.OtherName,
                              FirstName = payer.FirstName,
                              Email = payer.Email,
                              EmployeeRegNumber = payer.StaffNumber,
                              CompanyLocalGovernmentOfOperation = lga.LgaName,
                              CompanyLocalGovernmentOfOperationCode = lga.LgaCode,
                              BranchState = payer.BranchState,
                              HeadOfficeState = payer.HeadOfficeState,
                              LocalGovernmentHeadOffice = payer.LocalGovernmentHeadOffice,
                              LocalGovernmentBranch = payer.LocalGovernmentBranch,
                              PhoneNo = payer.PhoneNo,
                              MobileNo = payer.MobileLine,
                              FENROTORTin = payer.FENROTORTin,
                              TaxAgentReferenceNumber = payer.TaxAgentReferenceNumber,
                              TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber
                          }).FirstOrDefault();

            return record ?? new ValidPayerTinRecord { FENROTORTin = fenrotorTin };
        }

        /// <summary>
        /// Carries the projected taxpayer and LGA columns from the query to GetRegisterStaff.
        /// EmployeeRegNumber holds the payer's StaffNumber and MobileNo holds MobileLine.
        /// </summary>
        private class ValidPayerTinRecord
        {
            public string CorporateName { get; set; }
            public string Surname { get; set; }
            public string OtherNames { get; set; }
            public string FirstName { get; set; }
            public string Email { get; set; }
            public string EmployeeRegNumber { get; set; }
            public string CompanyLocalGovernmentOfOperation { get; set; }
            public string CompanyLocalGovernmentOfOperationCode { get; set; }
            public string BranchState { get; set; }
            public string HeadOfficeState { get; set; }
            public string LocalGovernmentHeadOffice { get; set; }
            public string LocalGovernmentBranch { get; set; }
            public string PhoneNo { get; set; }
            public string MobileNo { get; set; }
            public string FENROTORTin { get; set; }
            public string TaxAgentReferenceNumber { get; set; }
            public string TaxPayerReferenceNumber { get; set; }
        }

        public async Task<Response<Application.MessageClass>> UpdateSelfServicePayerInfo(UpdateViewPayerInfoCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // The four inputs are named without "@", while the outputs use it. ErrMsg reserves
                // 50 characters for the procedure's message.
                var dbparams = new DynamicParameters();
                string messageData = string.Empty;

                dbparams.Add("payerType", request.PayerType, DbType.String);
                dbparams.Add("phoneNo", request.PhoneNo, DbType.String);
                dbparams.Add("email", request.Email, DbType.String);
                dbparams.Add("payerUtin", request.PayerUtin, DbType.String);
                dbparams.Add("@ErrMsg", null, dbType: DbType.String, direction: ParameterDirection.Output, size: 50);
                dbparams.Add("@ErrId", null, dbType: DbType.Int32, direction: ParameterDirection.Output, size: 2);

               await _dapper.ExecuteAsync("[RegModification].[UpdateSelfServicePayerInfo]", dbparams, commandType: CommandType.StoredProcedure,_appSettings.DefaultConnection);

                messageData = dbparams.Get<string>("@ErrMsg"); ;
                var errorId = dbparams.Get<int>("@ErrId");

                // Succeeded follows whether the procedure filled ErrMsg: any text gives true, and
                // an empty or null value gives false. In both cases the text is returned as
                // Message.
                if (!string.IsNullOrEmpty(messageData))
                {
                    return new Response<MessageClass>() { Message = messageData, Succeeded = true };
                }
                else
                {
                    return new Response<MessageClass>() { Message = messageData, Succeeded = false };
                }

            }
            catch (Exception ex)
            {
                // The exception is written through the Output extension and turned into a failed
                // response. Message comes from the inner exception, so it is null when there is
                // none.
                ex.Output();
                return new Response<MessageClass>() { Message = ex.InnerException?.Message, Succeeded = false }; ;
            }
        }
        /// <summary>
        /// Writes one clean-up audit row linking the main and compared agent references and TINs to
        /// a payment. It returns whatever the helper's ExecuteAsync yields for the procedure on the
        /// default connection.
        /// </summary>
        private async Task<int> InsertIntoTaxAgentCleanUpDetailsAudit(TaxAgentCleanUpDto data)
        {
            var dbparams = new DynamicParameters();
            dbparams.Add("@TaxAgentMainReferenceNumber", data.TaxAgentMainReferenceNumber, DbType.String);
            dbparams.Add("@TaxAgentMainTIN", data.TaxAgentMainTIN, DbType.String);
            dbparams.Add("@TaxAgentCompareReferenceNumber", data.TaxAgentCompareReferenceNumber, DbType.String);
            dbparams.Add("@TaxAgentCompareTIN", data.TaxAgentCompareTIN, DbType.String);
            dbparams.Add("@CreatedBy", data.CreatedBy, DbType.String);
            dbparams.Add("@PaymentRefNumber", data.PaymentRefNumber, DbType.String);
            dbparams.Add("@Amount", data.Amount, DbType.Decimal);
            dbparams.Add("@PayerName", data.PayerName, DbType.String);
            dbparams.Add("@AssessmentRefNo", data.AssessmentRefNo, DbType.String);

            // Output parameters are bound so the procedure's output arguments have somewhere to
            // write.
            dbparams.Add("@ErrMsg", null, dbType: DbType.String, direction: ParameterDirection.Output, size: 100);
            dbparams.Add("@ErrID", null, dbType: DbType.Int32, direction: ParameterDirection.Output, size: 2);

            return await _dapper.ExecuteAsync("[Registration].[InsertIntoTaxAgentCleanUpDetailsAudit]", dbparams, commandType: CommandType.StoredProcedure, _appSettings.DefaultConnection);
        }
        /// <summary>
        /// Copies every column of a periodic normalisation detail row, including created, modified
        /// and deleted metadata, into the audit procedure on the normalisation connection.
        /// </summary>
        private async Task<int> InsertIntoPeriodicNormalizationRequestDetailsAudit(PeriodicNormalizationRequestDetailsDto data)
        {
            var dbparams = new DynamicParameters();
            dbparams.Add("@PeriodicNormalizationRequestDetailsId", data.PeriodicNormalizationRequestDetailsId, DbType.Int64);
            dbparams.Add("@PeriodicNormalisationId", data.PeriodicNormalisationId, DbType.Int64);
            dbparams.Add("@PeriodAmount", data.PeriodAmount, DbType.Decimal);
            dbparams.Add("@PaymentRefNumber", data.PaymentRefNumber, DbType.String);
            dbparams.Add("@Period", data.Period, DbType.String);
            dbparams.Add("@PayerUtin", data.PayerUtin, DbType.String);
            dbparams.Add("@CreatedBy", data.CreatedBy, DbType.String);
            dbparams.Add("@CreatedDate", data.CreatedDate, DbType.DateTime);
            dbparams.Add("@TraceVersionId", data.TraceVersionId, DbType.Int64);
            dbparams.Add("@DeletedBy", data.DeletedBy, DbType.String);
            dbparams.Add("@ModifiedBy", data.ModifiedBy, DbType.String);
            dbparams.Add("@ModifiedDate", data.ModifiedDate, DbType.DateTime);
            dbparams.Add("@ErrMsg", null, dbType: DbType.String, direction: ParameterDirection.Output, size: 100);
            dbparams.Add("@ErrID", null, dbType: DbType.Int32, direction: ParameterDirection.Output, size: 2);

            return await _dapper.ExecuteAsync("[Normalisation].[InsertIntoPeriodicNormalizationRequestDetailsAudit]", dbparams, commandType: CommandType.StoredProcedure, _appSettings.PaymentNormalisationsConnection);
        }
        /// <summary>
        /// Runs the agent clean-up procedure for a main and a compared agent UTIN on
        /// TaxSmartSuiteNewConnection.
        /// </summary>
        private async Task<int> RunTaxAgentTaxSmartCleanUpProcess(string mainTaxAgentUTin, string compareTaxAgentUtin)
        {
            try
            {
                var dbparams = new DynamicParameters();
                dbparams.Add("@MainTaxAgentUtin", mainTaxAgentUTin, DbType.String);
                dbparams.Add("@CompareTaxAgentUtin", compareTaxAgentUtin, DbType.String);
                dbparams.Add("@ErrMsg", null, dbType: DbType.String, direction: ParameterDirection.Output, size: 100);
                dbparams.Add("@ErrID", null, dbType: DbType.Int32, direction: ParameterDirection.Output, size: 2);

                return await _dapper.ExecuteAsync("[dbo].[TaxAgentCleanUpProcess]", dbparams, commandType: CommandType.StoredProcedure, _appSettings.TaxSmartSuiteNewConnection);
            }
            catch (Exception)
            {
                // "throw;" rethrows the same exception with its stack intact, so callers see the
                // original failure.
                throw;
            }
        }

        /// <summary>
        /// The caller has already passed the full-validation name checks, so FirstName and LastName
        /// are non-blank here. The name is "First Last", or "First Other Last" when OtherName is
        /// set, each part trimmed. For example " Ada ", "Obi" and "Ngozi" give "Ada Ngozi Obi".
        /// </summary>
        private async Task<List<SearchPayerResponseDto>> ValidateWithTaxPayerName(ValidateFenrotorTinDto request, List<SearchPayerResponseDto> searchPayer)
        {
            string firstName = request.FirstName.Trim();
            string lastName = request.LastName.Trim();
            string payerName = $"{firstName} {lastName}";

            if (!string.IsNullOrWhiteSpace(request.OtherName))
                payerName = $"{firstName} {request.OtherName.Trim()} {lastName}";


            var uri = $"Individual/GroupFENROTORVerificationIndividualRecord/";
            // The full name goes into the URL path after "TAX_PAYER_NAME/", appended as is.
            var result = await _genericHttpClientHandlerService.GetAsync<JTBAPIResponseList>($"{_appSettings.FENROTORPortalUrl}{uri}TAX_PAYER_NAME/{payerName}", "", null);

            // The pattern match also handles a null result. On success the portal's list is
            // returned; otherwise the caller's list comes back unchanged, which is empty from the
            // validator.
            if (result is { Succeeded: true }) return result.Data;

            return searchPayer;
        }



    }
}
