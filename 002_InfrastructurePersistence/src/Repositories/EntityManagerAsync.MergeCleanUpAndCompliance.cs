/*
 * Merges one tax agent's records into another's across the assessments, collection and
 * normalisation databases, builds compliance dashboards for a merchant, checks whether a STIN is
 * known, and masks contact values. The merge helpers each read the compare agent's rows before
 * repointing them to the main agent, because the repointed rows no longer match the compare UTIN;
 * they then write one audit row per row read and return a count or flag. The dashboard starts in
 * GetCompliantAndUncompliantTaxPayersAsync, which resolves the merchant from the agent reference
 * and picks a demand notice procedure by revenue type. It narrows compliant identifiers by payer
 * type, then hands off to compliant-list helpers that all end in GetAllCompliantTaxPayerAsync and
 * Paginate. A static semaphore is shared by every instance of the class.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Application;
using Application.Interfaces;
using Dapper;
using System.Data;
using AutoMapper;
using Application.Dtos;
using Application.Queries;
using System.Threading;
using Application.Commands;
using Microsoft.Extensions.DependencyInjection;
using Domain.Entities.TaxAgents;
using Domain.Entities.Assessment;
using System.Xml.Serialization;
using System.Xml.Schema;
using Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;
using Application.Models;
using Domain.Entities;
using Infrastructure.Shared.ApiNegotiator;
using Newtonsoft.Json;

namespace Infrastructure.Persistence.Repositories
{
        /**
         * 1. Use This interface to specify non generic query / actions
         * You can as well perform Scalar query actions that doesn't require generic elements
         * using either Entityframework or Dapper
         * We have better support for dapper as of the time this code is written.
         * */
        public partial class EntityManagerAsync : IEntityManager
        {
        /// <summary>
        /// Hands the whole agent merge to the TaxAgentCleanUpProcess stored procedure on the
        /// TaxSmart connection. The value returned is whatever the helper's ExecuteAsync reports. A
        /// non-zero ErrID is raised as a DbUpdateException carrying ErrMsg, which the merge answers
        /// as its failure before logging the merge or removing the agent.
        /// </summary>
        private async Task<int> RunTaxAgentCleanUpProcess(string mainTaxAgentUTin, string compareTaxAgentUtin, string compareTaxAgentReferenceNumber, string mainTaxAgentName)
        {
            // The catch rethrows with a bare throw, so the DbUpdateException below and any
            // database error reach the merge with their original stack.
            try
            {
                DynamicParameters parameters = new DynamicParameters();
                parameters.Add("@CompareTaxAgentUtin", compareTaxAgentUtin, DbType.String, ParameterDirection.Input);
                parameters.Add("@CompareTaxAgentReferenceNumber", compareTaxAgentReferenceNumber, DbType.String, ParameterDirection.Input);
                parameters.Add("@MainTaxAgentUtin", mainTaxAgentUTin, DbType.String, ParameterDirection.Input);
                parameters.Add("@MainTaxAgentName", mainTaxAgentName, DbType.String, ParameterDirection.Input);
                // Both output parameters are read only after ExecuteAsync returns; ErrMsg is
                // declared with size 100 and ErrID as Int32.
                parameters.Add("@ErrMsg", null, DbType.String, ParameterDirection.Output, 100);
                parameters.Add("@ErrID", null, DbType.Int32, ParameterDirection.Output, 2);

                var result = await _dapper.ExecuteAsync($"[dbo].[TaxAgentCleanUpProcess]", parameters, CommandType.StoredProcedure, _appSettings.TaxSmartSuiteNewConnection);
                // ErrID is read as a nullable int, so a procedure that leaves it NULL counts as
                // success just as 0 does. Only a non-zero value throws. For example, ErrID 3 with
                // ErrMsg "x" raises DbUpdateException("x") and the return below is skipped.
                if (parameters.Get<int?>("@ErrID") is int errId && errId != 0)
                {
                    throw new DbUpdateException(parameters.Get<string>("@ErrMsg"));
                }
                return result;
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Moves the compare agent's normalisation data onto the main agent in a chain where each
        /// step runs only if the step before found or changed something. It returns 1 only when the
        /// chain reaches the deletion of detail rows, and 0 otherwise, even if earlier updates
        /// already ran.
        /// </summary>
        private async Task<int> RunNormalizationCleanUpProcess(string sentMainAgentUtin, string sentCompareTaxAgentUtin, string sentMerchantCode)
        {
            // Stays 0 on every early exit; only the innermost branch sets it to 1.
            var cleanUp = 0;
            var parameters = new DynamicParameters();
            parameters.Add("@MerchantCode", sentMerchantCode);
            parameters.Add("@CompareTaxAgentUtin", sentCompareTaxAgentUtin);
            parameters.Add("@MainAgentUtin", sentMainAgentUtin);
            // The first SELECT filters by the passed merchant code, while every UPDATE and DELETE
            // below filters by this settings value instead.
            parameters.Add("@AppMerchantCode", _appSettings.MerchantCode);
            // Only the single row GetAsync yields is used. Its RevenueCode later restricts the
            // CollectionReport reset, and a null result ends the method with 0 before anything is
            // changed.
            var revenueCodeResult = await _dapper.GetAsync<NormalizationDTO>("SELECT PayerUtin AS AgentUtin, RevenueCode FROM Normalisation.NormalisationRequest WHERE MerchantCode=@MerchantCode AND PayerUtin=@CompareTaxAgentUtin", parameters, CommandType.Text, _appSettings.PaymentNormalisationsConnection);
            if (revenueCodeResult != null)
            {
                // The same parameter bag is reused for every later command, so each Add here and
                // below adds to the values already bound.
                parameters.Add("@RevenueCode", revenueCodeResult.RevenueCode);
                // Repoints every request row of the compare agent under the settings merchant
                // code. If no row changes, the chain stops and returns 0.
                var normalizationRequestResult = await _dapper.ExecuteAsync("UPDATE Normalisation.NormalisationRequest SET PayerUtin = @MainAgentUtin WHERE PayerUtin = @CompareTaxAgentUtin AND MerchantCode = @AppMerchantCode", parameters, CommandType.Text, _appSettings.PaymentNormalisationsConnection);
                if (normalizationRequestResult > 0)
                {
                    // Finds one still-active periodic request of the compare agent; only its
                    // PeriodicNormalisationId is carried forward.
                    var periodicNormalizationRepoResult = await _dapper.GetAsync<NormalizationDTO>("SELECT PayerUtin AS AgentUtin, PeriodicNormalisationId FROM Normalisation.PeriodicNormalizationRequest WHERE PayerUtin=@CompareTaxAgentUtin AND MerchantCode = @AppMerchantCode AND IsDeleted=0  ", parameters, CommandType.Text, _appSettings.PaymentNormalisationsConnection);
                    if (periodicNormalizationRepoResult != null)
                    {
                        parameters.Add("@PeriodicNormalisationId", periodicNormalizationRepoResult.PeriodicNormalisationId);
                        // Soft-deletes just that periodic request, since the id is part of the
                        // filter. The IsDeleted = '0' test means a second run finds nothing to
                        // change and stops here.
                        var periodicNormalizationReqResult = await _dapper.ExecuteAsync("UPDATE Normalisation.PeriodicNormalizationRequest SET IsDeleted='1' WHERE PayerUtin = @CompareTaxAgentUtin AND MerchantCode = @AppMerchantCode AND IsDeleted = '0' AND PeriodicNormalisationId = @PeriodicNormalisationId", parameters, CommandType.Text, _appSettings.PaymentNormalisationsConnection);
                        if (periodicNormalizationReqResult > 0)
                        {
                            // The detail rows are read before they are deleted so that each can be
                            // copied into the audit table first.
                            var periodicNormalizationRequestDetailsResult = await _dapper.GetAllAsync<NormalizationDTO>($"SELECT PayerUtin AS AgentUtin, PeriodicNormalisationId, PeriodicNormalizationRequestDetailsId, PaymentRefNumber, PeriodAmount, " +
                                $"Period, CreatedBy, CreatedDate, TraceVersionId, ModifiedBy, ModifiedDate FROM Normalisation.PeriodicNormalizationRequestDetails WHERE PayerUtin = @CompareTaxAgentUtin  AND " +
                                $"IsDeleted = '0' AND PeriodicNormalisationId = @PeriodicNormalisationId", parameters, CommandType.Text, _appSettings.PaymentNormalisationsConnection);

                            // With no detail rows, nothing is audited or deleted and the method
                            // returns 0, although the request and periodic updates above have
                            // already been applied.
                            if (periodicNormalizationRequestDetailsResult.Any())
                            {
                                foreach (var item in periodicNormalizationRequestDetailsResult)
                                {
                                    // Each audit copy keeps the detail's original created,
                                    // modified and trace values and marks the row deleted now.
                                    // PayerUtin is still the compare agent's UTIN, because the
                                    // read filtered on it.
                                    var periodicNormalizationRequestDetailsDto = new PeriodicNormalizationRequestDetailsDto()
                                    {
                                        PeriodicNormalizationRequestDetailsId = item.PeriodicNormalizationRequestDetailsId,
                                        PeriodicNormalisationId = item.PeriodicNormalisationId,
                                        PaymentRefNumber = item.PaymentRefNumber,
                                        PeriodAmount = item.PeriodAmount,
                                        Period = item.Period,
                                        PayerUtin = item.AgentUtin,
                                        CreatedBy = item.CreatedBy,
                                        CreatedDate = item.CreatedDate,
                                        TraceVersionId = item.TraceVersionId,
                                        IsDeleted = true,
                                        DeletedBy = "Tru<Payer Reclassification User.>",
                                        DeletedDate = DateTime.Now,
                                        ModifiedBy = item.ModifiedBy,
                                        ModifiedDate = item.ModifiedDate
                                    };
                                    // Audits are awaited one at a time, so every copy is written
                                    // before the DELETE below runs. A failing insert throws, and
                                    // the delete is then skipped.
                                    await InsertIntoPeriodicNormalizationRequestDetailsAudit(periodicNormalizationRequestDetailsDto);
                                }
                                // Uses the same filter as the read above, so it removes exactly
                                // the rows that were audited.
                                await _dapper.ExecuteAsync("DELETE Normalisation.PeriodicNormalizationRequestDetails WHERE PayerUtin = @CompareTaxAgentUtin  AND IsDeleted = '0' AND PeriodicNormalisationId = @PeriodicNormalisationId  ", parameters, CommandType.Text, _appSettings.PaymentNormalisationsConnection);
                                // Clears the split flag on the compare agent's collection rows for
                                // the revenue code found at the start. If
                                // RunCollectionCleanUpProcess has already repointed this agent's
                                // CollectionReport rows, none still carry the compare UTIN and
                                // nothing changes here.
                                await _dapper.ExecuteAsync("UPDATE Collection.CollectionReport SET IsPaymentPeriodSplitted = '0' WHERE PayerUtin = @CompareTaxAgentUtin AND MerchantCode = @AppMerchantCode AND RevenueCode = @RevenueCode  ", parameters, CommandType.Text, _appSettings.IcmaCollectionConnection);

                                cleanUp = 1;
                            }
                        }
                    }

                }
            }
            return cleanUp;
        }
        /// <summary>
        /// Repoints the compare agent's assessments to the main agent and writes one audit row per
        /// assessment read beforehand. The returned count follows the rule explained at the counter
        /// below.
        /// </summary>
        private async Task<int> RunAssessmentsCleanUpProcess(string sentMainAgentUtin, string sentCompareTaxAgentUtin, string sentMerchantCode, TaxAgentMergerCommand request, string taxAgentReferenceNumber)
        {
            var cleanUp = 0;
            var parameters = new DynamicParameters();
            parameters.Add("@MerchantCode", sentMerchantCode);
            parameters.Add("@CompareTaxAgentUtin", sentCompareTaxAgentUtin);
            parameters.Add("@MainAgentUtin", sentMainAgentUtin);
            parameters.Add("@AppMerchantCode", _appSettings.MerchantCode);
            // The snapshot is taken before the update, because afterwards the rows carry the main
            // UTIN. The read filters by the passed merchant code, while the update uses the
            // settings merchant code.
            var assessmentRepoResult = await _dapper.GetAllAsync<AssessmentDTO>("SELECT DISTINCT AgentUtin, AssessmentRefNo, DateCreated, PayerName, TotalAmount FROM dbo.Assessment WHERE AgentUtin=@CompareTaxAgentUtin AND MerchantCode=@MerchantCode ORDER BY AgentUtin", parameters, CommandType.Text, _appSettings.AssessmentsConnection);
            if (assessmentRepoResult.Any())
            {
                // If the update changes no row, nothing is audited and the method returns 0, even
                // when the snapshot had rows.
                if (await _dapper.ExecuteAsync("UPDATE dbo.Assessment SET AgentUtin = @MainAgentUtin WHERE AgentUtin = @CompareTaxAgentUtin AND MerchantCode = @AppMerchantCode  ", parameters, CommandType.Text, _appSettings.AssessmentsConnection) > 0)
                {
                    foreach (var item in assessmentRepoResult)
                    {
                        // The TINs and reference numbers come from the request and the reference
                        // argument, not from the sent* parameters. PaymentRefNumber is left empty
                        // and AssessmentRefNo is filled; the collection helper does the reverse.
                        TaxAgentCleanUpDto taxAgentCleanUpDto = new TaxAgentCleanUpDto()
                        {
                            TaxAgentCompareReferenceNumber = taxAgentReferenceNumber,
                            TaxAgentCompareTIN = request.CompareTaxAgentUtin,
                            TaxAgentMainTIN = request.MainTaxAgentUtin,
                            TaxAgentMainReferenceNumber = request.MainTaxAgentRefNo,
                            CreatedBy = "Tru<Payer Reclassification User.>",
                            PaymentRefNumber = string.Empty,
                            PayerName = item.PayerName,
                            Amount = item.TotalAmount,
                            AssessmentRefNo = item.AssessmentRefNo
                        };
                        int insertResult = await InsertIntoTaxAgentCleanUpDetailsAudit(taxAgentCleanUpDto);
                        // Each successful insert adds one, and an insert that reports 0 resets the
                        // count to 0, after which later successes count up again. For example,
                        // results 1, 1, 0, 1 give 1, 2, 0, 1, so the method returns 1.
                        cleanUp = insertResult > 0 ? cleanUp + 1 : 0;
                    }

                }

            }
            return cleanUp;
        }
        /// <summary>
        /// Does for CollectionReport what the assessments helper does for assessments: snapshot,
        /// repoint, then one audit row per snapshot row. Here both the read and the update filter
        /// by the settings merchant code, and sentMerchantCode is not bound.
        /// </summary>
        private async Task<int> RunCollectionCleanUpProcess(string sentMainAgentUtin, string sentCompareTaxAgentUtin, string sentMerchantCode, TaxAgentMergerCommand request, string taxAgentReferenceNumber)
        {
            try
            {
                int cleanUp = default;
                var parameters = new DynamicParameters();
                parameters.Add("@CompareTaxAgentUtin", sentCompareTaxAgentUtin);
                parameters.Add("@MainAgentUtin", sentMainAgentUtin);
                parameters.Add("@AppMerchantCode", _appSettings.MerchantCode);
                // DISTINCT over UTIN, payment reference, name and amount means duplicate report
                // lines produce a single audit row.
                var collectionReportResult = await _dapper.GetAllAsync<CollectionReportDTO>($"SELECT DISTINCT PayerUtin, PaymentRefNumber, PayerName, Amount " +
                    $"FROM [Collection].[CollectionReport] WHERE MerchantCode=@AppMerchantCode " +
                    $"AND PayerUtin=@CompareTaxAgentUtin ORDER BY PayerUtin", parameters, CommandType.Text, _appSettings.IcmaCollectionConnection);
                if (collectionReportResult.Any())
                {
                    // Zero changed rows skips the audit loop, so the method returns 0.
                    if (await _dapper.ExecuteAsync($"UPDATE Collection.CollectionReport SET PayerUtin = @MainAgentUtin " +
                        $"WHERE MerchantCode = @AppMerchantCode AND PayerUtin = @CompareTaxAgentUtin", parameters, CommandType.Text, _appSettings.IcmaCollectionConnection) > 0)
                    {
                        foreach (var item in collectionReportResult)
                        {
                            TaxAgentCleanUpDto taxAgentCleanUpDto = new TaxAgentCleanUpDto()
                            {
                                TaxAgentCompareReferenceNumber = taxAgentReferenceNumber,
                                TaxAgentCompareTIN = request.CompareTaxAgentUtin,
                                TaxAgentMainTIN = request.MainTaxAgentUtin,
                                TaxAgentMainReferenceNumber = request.MainTaxAgentRefNo,
                                CreatedBy = "Tru<Payer Reclassification User.>",
                                PaymentRefNumber = item.PaymentRefNumber,
                                PayerName = item.PayerName,
                                Amount = item.Amount,
                                AssessmentRefNo = string.Empty
                            };
                            int insertTaskReult = await InsertIntoTaxAgentCleanUpDetailsAudit(taxAgentCleanUpDto);
                            // The counter follows the same rule as the assessments helper: a 0
                            // from an insert resets it.
                            cleanUp = insertTaskReult > 0 ? cleanUp + 1 : 0;
                        }
                    }
                }
                return cleanUp;
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Lists the main agent's non-reversed assessments under the settings merchant code.
        /// </summary>
        public async Task<Response<List<AssessmentDTO>>> GetAssessmentListDetailsAsync(GetAssessmentListDetailsQuery request, CancellationToken cancellationToken)
        {
            var mainAgentUtin = request.MainAgentUtin;
            var response = new Response<List<AssessmentDTO>>();
            var parameters = new DynamicParameters();
            parameters.Add("@MainAgentUtin", mainAgentUtin);
            parameters.Add("@AppMerchantCode", _appSettings.MerchantCode);
            var assessmentResult = await _dapper.GetAllAsync<AssessmentDTO>("SELECT DISTINCT AgentUtin, Address, AssessmentRefNo, PayerName, TotalAmount FROM dbo.Assessment WHERE AgentUtin = @MainAgentUtin AND MerchantCode=@AppMerchantCode AND IsReversed=0", parameters, CommandType.Text, _appSettings.AssessmentsConnection);
            // Succeeded only tells whether rows exist; an empty list is still returned as Data.
            response.Succeeded = assessmentResult.Any();
            response.Data = assessmentResult;
            response.Message = assessmentResult.Any() ? "Record retrieved" : "No record found!";
            return response;
        }

        public async Task<Response<List<PayerCleanUpRecords>>> GetPayerCleanUpRecordsReport()
        {
            // Loads every clean-up record, with no filter or paging.
            var result = await _context.PayerCleanUpRecords.ToListAsync();

            return new Response<List<PayerCleanUpRecords>>
            {
                Succeeded = result.Any(),
                Data = result,
                Message = result.Any() ? "Record retrieved" : "No record found!"
            };
        }

        /// <summary>
        /// TIN CHECKING
        /// </summary>
        public async Task<Response<bool>> ValidateSTIN(string Stin)
        {
            var response = new Response<bool>();
            // Checks taxpayers only, unlike ValidateSTINAsync, which also checks tax agents. The
            // answer travels in Succeeded, and Data stays at its default.
            var res = await _context.Taxpayers.AnyAsync(x => x.PayerUtin == Stin);
            response.Succeeded = res;
            response.Message = res ? "Valid" : "Invalid";
            return response;
        }


        /// <summary>
        /// Reports which contact details a STIN's owner has filled in, as flags rather than values.
        /// Taxpayers are searched first and then tax agents.
        /// </summary>
        public async Task<Response<StinValidationStatusDto>> ValidateSTINAsync(string Stin)
        {
            var taxpayer = await _context.Taxpayers.FirstOrDefaultAsync(x => x.PayerUtin == Stin);
            if (taxpayer != null)
            {
                // Only the first matching Telephone row is read, and only its PhoneNo1 counts
                // toward the PhoneNo flag.
                var telephone = await _context.Telephones.FirstOrDefaultAsync(x => x.TaxPayerReferenceNumber == taxpayer.TaxPayerReferenceNumber);

                var resultInfo = new StinValidationStatusDto
                {
                    TaxId = !string.IsNullOrWhiteSpace(taxpayer.FENROTORTin),
                    Email = !string.IsNullOrWhiteSpace(taxpayer.Email),
                    PhoneNo = telephone != null && !string.IsNullOrWhiteSpace(telephone.PhoneNo1)
                };

                return new Response<StinValidationStatusDto>
                {
                    Succeeded = true,
                    Data = resultInfo,
                    Message = "STIN found"
                };
            }
            // Reached only when no taxpayer matches, so a UTIN present in both tables is reported
            // from the taxpayer record. For agents, the phone flag comes from MobileLine.
            var taxAgent = await _context.TaxAgents.FirstOrDefaultAsync(x => x.TaxAgentTin == Stin);
            if (taxAgent != null)
            {
                var resultInfo = new StinValidationStatusDto
                {
                    TaxId = !string.IsNullOrWhiteSpace(taxAgent.FENROTORTin),
                    Email = !string.IsNullOrWhiteSpace(taxAgent.Email),
                    PhoneNo = !string.IsNullOrWhiteSpace(taxAgent.MobileLine)
                };

                return new Response<StinValidationStatusDto>
                {
                    Succeeded = true,
                    Data = resultInfo,
                    Message = "STIN found"
                };
            }
            // Data is left unset on this path.
            return new Response<StinValidationStatusDto>
            {
                Succeeded = false,
                Message = "STIN not found"
            };

        }

        /// <summary>
        /// Fetches the merchant's high-net-worth payers from the external service. The base URL and
        /// endpoint are joined with no separator, so TaxSmartServiceBaseURL must end with a slash.
        /// Null is returned both for an empty list and for any exception, including a response
        /// whose Data is null, and callers replace that null with an empty list.
        /// </summary>
        private async Task<List<HighNetworthExternalResponse>> GetAllHighNetWorthIndividualsAsync(string merchantCode)
        {
            try
            {
                // Construct the full URL for the API call to retrieve all high-networth payers
                var baseUrl = _appSettings.TaxSmartServiceBaseURL;
                var endpoint = "assessment/allHighNetworthPayers";

                // The merchant is sent as the Tss-Merchant header rather than in the query string.
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "Tss-Merchant", merchantCode }
                };

                // Make the GET request
                var response = await _genericHttpClientHandlerService.GetAsync<HighNetwWorthList>($"{baseUrl}{endpoint}?includeAll=false", null,additionalHeaders);

                // Check if the response is not null and contains data
                if (response != null && response.Data.Count > 0)
                {
                    return response.Data;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static string MaskEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email) || !email.Contains("@"))
                return email;

            // With more than one @, the domain is only the text between the first and second @.
            var parts = email.Split('@');
            var localPart = parts[0];
            var domain = parts[1];

            if (localPart.Length <= 2)
                return $"{localPart[..Math.Min(1, localPart.Length)]}***@{domain}";

            return $"{localPart.Substring(0, 2)}***@{domain}";
        }
        /// <summary>
        /// Keeps the first and last characters and stars the rest: "abcd" gives "a**d" and "abc"
        /// gives "a*c". Null, empty and values of one or two characters are returned unchanged.
        /// </summary>
        public static string MaskMiddle(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= 2)
                return value;

            return value[0] + new string('*', value.Length - 2) + value[^1];
        }

        /// <summary>
        /// Being static, one permit is shared by every instance, so the taxpayer-type query wrapped
        /// below runs one at a time across the process.
        /// </summary>
        private static readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Builds the employee dashboard card. It resolves the merchant and its revenue type,
        /// builds compliant identifiers for the payer type, and fills creators on demand notices.
        /// It then runs the revenue's demand notice procedure and sets notices against received
        /// returns in both directions, and attaches a paged compliant list from the MDA or
        /// merchant-wide helpers.
        /// </summary>
        public async Task<Response<EmployeeDashboardCardResponseDto>> GetCompliantAndUncompliantTaxPayersAsync(GetCompliantAndUncompliantTaxPayersQuery request, CancellationToken cancellationToken)
        {
            // High-net-worth mode depends only on the first PayerType entry being "12"; a null
            // PayerType is not high-net-worth.
            bool isHighNetWorth = request.PayerType is not null && request.PayerType[0].Equals("12");

            // Overwrites whatever merchant code the caller sent with the one on the tax agent
            // named by TaxAgentRefNumber.
            request.MerchantCode = await _context.TaxAgents.Where(w => w.TaxAgentReferenceNumber == request.TaxAgentRefNumber).Select(x => x.MerchantCode).FirstOrDefaultAsync(cancellationToken);

            // AgencyRevenueId selects the demand notice procedure and the assessment revenue
            // filter, and CreatedBy is passed to the MDA high-net-worth query.
            var merchantCodeResponse = await _context.PaymentAccounts.Where(w => w.MerchantCode == request.MerchantCode && w.IsActive == true).Select(x => new
            {
                x.Merchant.AgencyRevenueId,
                x.CreatedBy
            }).FirstOrDefaultAsync(cancellationToken);

            if (merchantCodeResponse == null)
            {
                return new Response<EmployeeDashboardCardResponseDto>
                {
                    Succeeded = false,
                    Message = "MerchantCode not found"
                };
            }

            // When the service call fails, the list is empty, so the high-net-worth and default
            // intersections below come out empty.
            var highNetworthPayerList = await GetAllHighNetWorthIndividualsAsync(request.MerchantCode) ?? new List<HighNetworthExternalResponse>();

            List<string> compliantIdentifierList;

            // Takes compliant identifiers from every demand notice detail with EntityType 1; no
            // merchant filter is applied.
            var demandNoticeCompliant = await _context.DemandNoticeDetails.Where(w => w.EntityType == 1).Select(x => x.CompliantIndentifier).ToListAsync();

            if (isHighNetWorth)
            {
                // Intersect also removes duplicates, so each UTIN appears at most once.
                compliantIdentifierList = demandNoticeCompliant.Intersect(highNetworthPayerList.Select(x => x.TaxPayerUtin)).ToList();
            }
            else if (request.PayerType?[0] is "A" or "B" or "C" or "5")
            {
                // The first entry selects this branch, but every entry is matched against
                // TaxPayerTypeID as text. For example, ["A", "5"] selects taxpayers of type A or
                // 5.
                string[] resolvedStin;
                // The wait honours the cancellation token, and the finally block releases the
                // permit even when the query fails or is cancelled.
                await semaphoreSlim.WaitAsync(cancellationToken);
                try
                {
                    resolvedStin = await _context.Taxpayers.Where(w => request.PayerType.Contains(w.TaxPayerTypeID.ToString())).Select(x => x.PayerUtin).ToArrayAsync(cancellationToken);
                }
                finally
                {
                    semaphoreSlim.Release();
                }

                // Keeps the UTINs of the chosen payer types that also have a compliant demand
                // notice.
                compliantIdentifierList = resolvedStin.Intersect(demandNoticeCompliant).ToList();
            }
            else
            {
                // Any other payer type, including a null PayerType, gets the same high-net-worth
                // intersection as the high-net-worth branch.
                compliantIdentifierList = demandNoticeCompliant.Intersect(highNetworthPayerList.Select(x => x.TaxPayerUtin)).ToList();
            }

            var createdByParameters = new DynamicParameters();
            createdByParameters.Add("@CreatedBy", request.CreatedBy);
            // On every call, fills CreatedBy on all demand notices that lack it, across the whole
            // table, before the procedures below run.
            await _dapper.ExecuteAsync("UPDATE Settlements.DemandNotices SET CreatedBy = @CreatedBy WHERE CreatedBy IS NULL", createdByParameters, CommandType.Text, _appSettings.PaymentSettlementConnection);

            var demandNotice = new List<DemandNoticeDto>();

            // PAYE has its own procedure. A revenue id with no case leaves demandNotice as the
            // empty list, so the method carries on with no notices rather than failing.
            if (merchantCodeResponse.AgencyRevenueId != ((int)RevenuesEnum.PAYE))
            {
                switch (merchantCodeResponse.AgencyRevenueId)
                {
                    case (int)RevenuesEnum.CIT:
                        // The null-conditional ToList turns a null from the helper into null,
                        // which the check below reports as a failure.
                        demandNotice = (await _dapper.StoredProcedureAsync<DemandNoticeDto>("dbo.DemandNoticeCIT", new DynamicParameters(), connectionStringName: _appSettings.PaymentSettlementConnection))?.ToList();
                        break;
                    case (int)RevenuesEnum.VAT:
                        demandNotice = (await _dapper.StoredProcedureAsync<DemandNoticeDto>("dbo.DemandNoticeVAT", new DynamicParameters(), connectionStringName: _appSettings.PaymentSettlementConnection))?.ToList();
                        break;
                    case (int)RevenuesEnum.WHT:
                        demandNotice = (await _dapper.StoredProcedureAsync<DemandNoticeDto>("dbo.DemandNoticeWH", new DynamicParameters(), connectionStringName: _appSettings.PaymentSettlementConnection))?.ToList();
                        break;
                    case (int)RevenuesEnum.BETTING:
                        demandNotice = (await _dapper.StoredProcedureAsync<DemandNoticeDto>("dbo.DemandNoticeBetting", new DynamicParameters(), connectionStringName: _appSettings.PaymentSettlementConnection))?.ToList();
                        break;
                    case (int)RevenuesEnum.TET:
                        demandNotice = (await _dapper.StoredProcedureAsync<DemandNoticeDto>("dbo.DemandNoticeTET", new DynamicParameters(), connectionStringName: _appSettings.PaymentSettlementConnection))?.ToList();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                demandNotice = (await _dapper.StoredProcedureAsync<DemandNoticeDto>("dbo.DemandNoticePAYE", new DynamicParameters(), connectionStringName: _appSettings.PaymentSettlementConnection))?.ToList();
            }

            // Only a null procedure result stops here; an empty list passes.
            if (demandNotice is null)
            {
                return new Response<EmployeeDashboardCardResponseDto>
                {
                    Succeeded = false,
                    Message = "Demand Notice not generated"
                };
            }

            // Received returns are the merchant's assessments whose revenue type matches the
            // agency's revenue id.
            var mainReturnReceived = await _context.Assessments
                .Where(w => w.MerchantCode == request.MerchantCode)
                .Where(x => x.RevenueType.RevenueTypeID == merchantCodeResponse.AgencyRevenueId)
                .Select(s => new
                {
                    s.AgentUtin,
                    s.PayerName,
                    s.AssessmentRefNo,
                    s.TotalAmount,
                    s.BalBroughtForwards,
                    s.BalCarriedForwards
                }).ToListAsync(cancellationToken);

            if (mainReturnReceived == null)
            {
                return new Response<EmployeeDashboardCardResponseDto>
                {
                    Succeeded = false,
                    Message = "Returns not received"
                };
            }

            // A notice is "return not received" when no return has its StateIndividualTIN as
            // AgentUtin; returns with a null AgentUtin never match. For example, notices for T1
            // and T2 with a return only for T1 list T2. CumulativeTax carries DemandNoticeAmount.
            var mainReturnNotReceived = demandNotice.Where(x => !mainReturnReceived.Any(y=> y.AgentUtin is not null && y.AgentUtin.Equals(x.StateIndividualTIN))).Select(x => new
            {
                AgentUtin = x.StateIndividualTIN,
                x.PayerName,
                x.AssessmentRefNo,
                x.AssessmentAmount,
                CumulativeTax = x.DemandNoticeAmount,
                x.PenaltyAmount,
                x.GrandTotal
            }).ToList();

            // The reverse check keeps returns whose AgentUtin matches no notice. For example,
            // returns T1 and T3 against notices T1 and T2 give T3.
            var uncompliantDemandNotice = mainReturnReceived.Where(x => !demandNotice.Any(y => y.StateIndividualTIN.Equals(x.AgentUtin))).ToList();

            long fileSize = 0;

            if (!isHighNetWorth)
            {
                // An MDAUTIN of null or 0 selects the merchant-wide list; any other value narrows
                // the list to that MDA's mandated customers. Both paths end in
                // GetAllCompliantTaxPayerAsync.
                var compliantResponse = request.MDAUTIN is null or 0 ? await GetAllCompliantTaxPayerAsync(new GetCompliantTaxPayerQuery(merchantCodeResponse.AgencyRevenueId, request.MerchantCode, request.PayerType, compliantIdentifierList, request.Page, request.PageSize, null), cancellationToken) : await GetAllCompliantTaxPayerMDA(new GetCompliantTaxPayerMDAQuery(request.MDAUTIN.GetValueOrDefault(), request.MerchantCode, request.PayerType, compliantIdentifierList, request.Page, request.PageSize, null), cancellationToken);

                // On failure the not-received list is still returned, so the caller can show it
                // alongside the failure message.
                if (!compliantResponse.Succeeded)
                {
                    return new Response<EmployeeDashboardCardResponseDto>
                    {
                        Succeeded = false,
                        Message = compliantResponse.Message,
                        Data = new EmployeeDashboardCardResponseDto
                        {
                            UncompliantPayers = mainReturnNotReceived
                        }
                    };
                }

                fileSize = compliantResponse.Data.FileSizeKiloBytes;

                return new Response<EmployeeDashboardCardResponseDto>(new EmployeeDashboardCardResponseDto
                {
                    CompliantPayers = compliantResponse.Data.TaxpayerDetails,
                    PayersDemandNotice = uncompliantDemandNotice,
                    UncompliantPayers = mainReturnNotReceived,
                    CompliantPayersCount = compliantResponse.Data.CompliantPayersCount,
                    FileSizeKiloBytes = fileSize
                });

            }
            else
            {
                // Uses the same MDAUTIN rule as the branch above. The MDA path is given the
                // merchant account's CreatedBy, but GetAllHighNetworthTaxpayers forwards only
                // MDAUTIN, merchant code, identifiers, paging and search term.
                var compliantResponse = request.MDAUTIN is null or 0 ? await GetAllCompliantHighNetworthTaxPayersAsync(new GetCompliantHighNetworthTaxPayersQuery(merchantCodeResponse.AgencyRevenueId, request.MerchantCode, request.PayerType, compliantIdentifierList, request.Page, request.PageSize, null), cancellationToken) : await GetAllHighNetworthTaxpayers(new GetHighNetworthTaxpayersQuery(request.MDAUTIN.GetValueOrDefault(), request.MerchantCode, compliantIdentifierList, merchantCodeResponse.CreatedBy, request.Page, request.PageSize, null), cancellationToken);

                if (!compliantResponse.Succeeded)
                {
                    return new Response<EmployeeDashboardCardResponseDto>
                    {
                        Succeeded = false,
                        Message = compliantResponse.Message,
                        Data = new EmployeeDashboardCardResponseDto
                        {
                            UncompliantPayers = mainReturnNotReceived
                        }
                    };
                }

                fileSize = compliantResponse.Data.FileSizeKiloBytes;

                return new Response<EmployeeDashboardCardResponseDto>(new EmployeeDashboardCardResponseDto
                {
                    CompliantPayers = compliantResponse.Data.TaxpayerDetails,
                    PayersDemandNotice = uncompliantDemandNotice,
                    UncompliantPayers = mainReturnNotReceived,
                    CompliantPayersCount = compliantResponse.Data.CompliantPayersCount,
                    FileSizeKiloBytes = fileSize
                });

            }
        }
        /// <summary>
        /// The merchant's received returns of the agency's revenue type whose agent UTIN is a
        /// compliant identifier, listed and paged as the uncompliant list lists its returns.
        /// </summary>
        private async Task<Response<CompliantTaxPayersCard>> GetAllCompliantTaxPayerAsync(GetCompliantTaxPayerQuery request, CancellationToken cancellationToken)
        {
            // The identifier list becomes an IN filter in SQL. The whole match is loaded and then
            // paged in memory; CumulativeAmountPaid is read from BalBroughtForwards and
            // OutstandingBalance from BalCarriedForwards.
            var compliantPayers = await _context.Assessments
                .Where(w => w.MerchantCode == request.MerchantCode && w.RevenueType.RevenueTypeID == request.AgencyRevenueId && request.CompliantIdentifiers.Contains(w.AgentUtin))
                .Select(x => new TaxPayerDetails
                {
                    PayerUtin = x.AgentUtin,
                    PayerName = x.PayerName ?? "",
                    AssessmentRefNo = x.AssessmentRefNo,
                    CumulativeTaxDue = x.TotalAmount,
                    CumulativeAmountPaid = x.BalBroughtForwards,
                    OutstandingBalance = x.BalCarriedForwards
                }).AsNoTracking().ToListAsync(cancellationToken);

            // Rows are sorted by UTIN descending before paging, with page 1 and size 10 as
            // defaults. For example, 23 rows with page 3 give the last 3 rows and a count of 23.
            var (data, count) = Paginate(compliantPayers.OrderByDescending(o => o.PayerUtin).ToList(), request.Page ?? 1, request.PageSize ?? 10);

            return new Response<CompliantTaxPayersCard>(new CompliantTaxPayersCard { TaxpayerDetails = data, CompliantPayersCount = count });
        }

        /// <summary>
        /// Compliant payers of one MDA: the compliant identifiers that are customer agency ids of
        /// the MDA's ACTIVE or APPROVED mandates (as the filtered high-net-worth list narrows its
        /// payers), listed as the merchant-wide query lists them.
        /// </summary>
        private async Task<Response<CompliantTaxPayersCard>> GetAllCompliantTaxPayerMDA(GetCompliantTaxPayerMDAQuery request, CancellationToken cancellationToken)
        {
            // The numeric MDAUTIN is turned into text so it can be compared with AgencyTIN.
            var agencyTin = request.MDAUTIN.ToString();
            var currentMDA = await _context.Agencies.FirstOrDefaultAsync(s => s.AgencyTIN == agencyTin, cancellationToken);
            if (currentMDA == null)
            {
                return new Response<CompliantTaxPayersCard>
                {
                    Succeeded = false,
                    Message = "MDA not found"
                };
            }

            // Only mandates in ACTIVE or APPROVED status count as this MDA's customers.
            var allMyCustomers = await _context.CustomerMandates.Where(w => w.ContractorAgencyId == currentMDA.AgencyId && (w.Status == "ACTIVE" || w.Status == "APPROVED")).Select(x => x.CustomerAgencyID).ToListAsync(cancellationToken);
            // The revenue id is read again from the merchant's active account. With no such
            // account it defaults to 0, and only assessments of revenue type 0 would then match.
            var agencyRevenueId = await _context.PaymentAccounts.Where(w => w.MerchantCode == request.MerchantCode && w.IsActive == true).Select(x => x.Merchant.AgencyRevenueId).FirstOrDefaultAsync(cancellationToken);
            // Identifiers are compared as integers, so a non-numeric UTIN is dropped. For example,
            // "1045" is kept if 1045 is a mandated customer id, and "ABC12" is never kept.
            var mdaCompliantIdentifiers = request.CompliantIdentifiers.Where(w => int.TryParse(w, out var customerId) && allMyCustomers.Contains(customerId)).ToList();

            return await GetAllCompliantTaxPayerAsync(new GetCompliantTaxPayerQuery(agencyRevenueId, request.MerchantCode, request.PayerType, mdaCompliantIdentifiers, request.Page, request.PageSize, request.SearchTerm), cancellationToken);
        }

        /// <summary>
        /// The high-net-worth path's compliant identifiers are already high-net-worth UTINs, so they
        /// are listed as the merchant-wide query lists them.
        /// </summary>
        private Task<Response<CompliantTaxPayersCard>> GetAllCompliantHighNetworthTaxPayersAsync(GetCompliantHighNetworthTaxPayersQuery request, CancellationToken cancellationToken)
        {
            return GetAllCompliantTaxPayerAsync(new GetCompliantTaxPayerQuery(request.AgencyRevenueId, request.MerchantCode, request.PayerType, request.CompliantIdentifiers, request.Page, request.PageSize, request.SearchTerm), cancellationToken);
        }

        private Task<Response<CompliantTaxPayersCard>> GetAllHighNetworthTaxpayers(GetHighNetworthTaxpayersQuery request, CancellationToken cancellationToken)
        {
            // PayerType is passed as null because the high-net-worth identifiers already fix the
            // payer set.
            return GetAllCompliantTaxPayerMDA(new GetCompliantTaxPayerMDAQuery(request.MDAUTIN, request.MerchantCode, null, request.CompliantIdentifiers, request.Page, request.PageSize, request.SearchTerm), cancellationToken);
        }

        /// <summary>
        /// Lists the compliant high-net-worth payers from a parameterless procedure, filtered in
        /// memory by merchant prefix, date range and optionally MDA customers. Each payer gets its
        /// instalment schedule, and the result is paged with a default page size of 50.
        /// </summary>
        public async Task<Response<HighNetWorthTaxPayersCard>> GetFilteredHighNetworthPayersAsync(FilteredHighNetworthPayersQuery request, CancellationToken cancellationToken)
        {
            var details = new List<HighNetWorthTaxPayers>();
            // Stays null unless an MDA is given, and null means no MDA filter is applied.
            List<int> allMyCustomers = null;

            var response = new Response<HighNetWorthTaxPayersCard>();
            // Unlike the other methods, this lookup accepts inactive accounts too.
            var merchantCodeResponse = await _context.PaymentAccounts.FirstOrDefaultAsync(w => w.MerchantCode == request.MerchantCode, cancellationToken);

            if (merchantCodeResponse == null)
            {
                response.Succeeded = false;
                response.Message = "MerchantCode not found";
                return response;
            }

            if (request.MDAUTIN != null)
            {
                var currentMDA = await _context.Agencies.FirstOrDefaultAsync(s => s.AgencyTIN == request.MDAUTIN, cancellationToken);
                if (currentMDA == null)
                {
                    return new Response<HighNetWorthTaxPayersCard>
                    {
                        Succeeded = false,
                        Message = "MDA not found"
                    };
                }
                // Distinct keeps one copy of each customer id before the Contains checks.
                allMyCustomers = (await _context.CustomerMandates.Where(w => w.ContractorAgencyId == currentMDA.AgencyId && (w.Status == "ACTIVE" || w.Status == "APPROVED")).Select(x => x.CustomerAgencyID).ToListAsync(cancellationToken)).Distinct().ToList();
            }

            // The procedure takes no parameters, so every merchant's rows come back and all
            // filtering happens below.
            var result = await _dapper.StoredProcedureAsync<HighNetworthQueryResultDto>("dbo.GetCompliantHighNetWorthPayers", new DynamicParameters(), connectionStringName: _appSettings.TaxSmartSuiteNewConnection);

            if (result != null)
            {
                var pageNumber = request.Page ?? 1;
                var limitPerPage = request.PageSize ?? 50;
                // Merchant matching is by prefix, so "M01" also matches "M012". Both date bounds
                // are inclusive, and an absent bound does not filter.
                var query = result.Where(x => (request.MerchantCode is null || x.MerchantCode.StartsWith(request.MerchantCode)) && (request.StartDate is null || x.Datecreated >= request.StartDate) && (request.EndDate is null || x.Datecreated <= request.EndDate));

                // Schedules are loaded by one procedure call per payer, awaited one after another.
                // The query is deferred, so the loop below runs the filter over result again, and
                // it sees these schedules when result yields the same item objects on each pass.
                foreach (var item in query.ToList())
                {
                    item.paymentFrequencySchedules = await GetAllPayerInstallmentPaymentSchedule(item.StateIndividualTIN);
                }

                foreach (var item in query)
                {
                    var minecIdInt = 0;
                    // A trimmed numeric value such as " 17 " gives 17. A null or non-numeric value
                    // leaves 0, while the raw text is still kept in MineCIDs.
                    if (item.mineCIDs != null && int.TryParse(item.mineCIDs.Trim(), out var _))
                    {
                        minecIdInt = int.Parse(item.mineCIDs.Trim());

                    }
                    var detailsDTO = new HighNetWorthTaxPayers
                    {
                        PayerUtin = item.StateIndividualTIN,
                        PayerReferenceNumber = item.TaxPayerReferenceNumber,
                        mineCID = minecIdInt,
                        MineCIDs = item.mineCIDs,
                        DirectVendorBVN = item.DirectVendorBVN,
                        DirectVendorNIN = item.DirectVendorNIN,
                        StateIndividualTIN = item.StateIndividualTIN,
                        Name = item.PayerName,
                        TaxPayerReferenceNumber = item.TaxPayerReferenceNumber,
                        PayerType = item.PayerType,
                        PayerTypeDefinition = item.PayerTypeDefinition,
                        Address = item.Address,
                        Phone = item.PhoneNo ?? "",
                        AltPhone = item.Mobile ?? "",
                        Email = item.Email ?? "",
                        PaymentRefNumber = item.PaymentRefNumber,
                        RegisteredOn = item.Datecreated,
                        allocations=item.paymentFrequencySchedules
                    };
                    details.Add(detailsDTO);
                }

                if (request.MDAUTIN != null)
                {
                    if (allMyCustomers != null)
                    {
                        // Payer UTINs that read as integers are matched against the MDA's customer
                        // agency ids; any other UTIN matches none.
                        details = details.Where(w => int.TryParse(w.PayerUtin, out var customerId) && allMyCustomers.Contains(customerId)).ToList();
                    }
                }

                // The count and the page are taken after the merchant, date and MDA filters.
                var (pageDetails, totalCount) = Paginate(details, pageNumber, limitPerPage);
                // Meta describes the filtered total, not the size of the current page.
                response.Meta = new PaginationMetaData(totalCount, pageNumber, limitPerPage);

                // This path returns a new response, so the Meta set above does not reach the
                // caller.
                if (details.Count <= 0)
                {
                    return new Response<HighNetWorthTaxPayersCard>
                    {
                        Succeeded = false,
                        Message = "High Networth Taxpayers not found"
                    };
                }

                response.Succeeded = true;
                // Both the message and HighNetWorthPayersCount use the full filtered count, while
                // TaxpayerDetails holds only the current page.
                response.Message = $"Records Found({details.Count}) ";
                response.Data = new HighNetWorthTaxPayersCard
                {
                    HighNetWorthPayersCount = details.Count,
                    TaxpayerDetails = pageDetails
                };

            }
            else
            {
                response.Succeeded = false;
                // Reached when the procedure result is null.
                response.Message = "No record found!";
            }
            return response;
        }

        /// <summary>
        /// The payer's instalment payment schedule rows, read by the procedure of the same name on
        /// the TaxSmart connection, as returned (column names kept).
        /// </summary>
        private async Task<IEnumerable<object>> GetAllPayerInstallmentPaymentSchedule(string payerUtin)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@PayerUtin", payerUtin, DbType.String, ParameterDirection.Input);

            return await _dapper.StoredProcedureAsync<dynamic>("dbo.GetAllPayerInstallmentPaymentSchedule", parameters, _appSettings.TaxSmartSuiteNewConnection);
        }

        /// <summary>
        /// Lists uncompliant payers for the agent's merchant in one of three modes chosen by
        /// PayerType: high-net-worth returns, taxpayers of listed types, or the remaining returns
        /// that are not high-net-worth. Each mode pages by UTIN descending, with page 1 and size 10
        /// as defaults.
        /// </summary>
        public async Task<Response<List<TaxPayerDetails>>> GetAllUncompliantTaxPayersAsync(GetAllUncompliantTaxPayersQuery request, CancellationToken cancellationToken)
        {
            // Here any entry equal to "12" selects high-net-worth mode, whereas the dashboard
            // method looks only at the first entry.
            var isHighNetWorth = request.PayerType is not null && request.PayerType.Intersect(["12"]).Any();

            // As in the dashboard, the caller's merchant code is replaced by the tax agent's.
            request.MerchantCode = await _context.TaxAgents.Where(w => w.TaxAgentReferenceNumber == request.TaxAgentRefNumber).Select(x => x.MerchantCode).FirstOrDefaultAsync(cancellationToken);

            // With no active account the revenue id defaults to 0, and the return query below then
            // matches only revenue type 0.
            var merchantCodeResponse = await _context.PaymentAccounts.Where(w => w.MerchantCode == request.MerchantCode && w.IsActive == true).Select(x => x.Merchant.AgencyRevenueId).FirstOrDefaultAsync(cancellationToken);
            var mainReturnReceived = await _context.Assessments
                .Where(w => w.MerchantCode == request.MerchantCode)
                .Where(x => x.RevenueType.RevenueTypeID == merchantCodeResponse)
                .Select(s => new
                {
                    s.AgentUtin,
                    s.PayerName,
                    s.AssessmentRefNo,
                    s.TotalAmount,
                    s.BalBroughtForwards,
                    s.BalCarriedForwards
                }).AsNoTracking().ToListAsync(cancellationToken);


            if (mainReturnReceived == null)
            {
                return new Response<List<TaxPayerDetails>>();
            }
            // As in the dashboard, a failed service call leaves an empty list; this mode then
            // finds nothing, and the last mode treats every return as not high-net-worth.
            var highNetworthPayerList = await GetAllHighNetWorthIndividualsAsync(request.MerchantCode) ?? new List<HighNetworthExternalResponse>();

            var nonRemittedMainReturn = new List<TaxPayerDetails>();

            if (isHighNetWorth)
            {

                // Keeps returns whose AgentUtin is on the high-net-worth list; each return scans
                // the whole list.
                nonRemittedMainReturn = mainReturnReceived.Where(t => highNetworthPayerList.Any(x => x.TaxPayerUtin == t.AgentUtin)).Select(s => new TaxPayerDetails
                {
                    PayerUtin = s.AgentUtin,
                    PayerName = s.PayerName ?? "",
                    AssessmentRefNo = s.AssessmentRefNo,
                    CumulativeTaxDue = s.TotalAmount,
                    CumulativeAmountPaid = s.BalBroughtForwards,
                    OutstandingBalance = s.BalCarriedForwards
                }).ToList();

                var (data, count) = Paginate(nonRemittedMainReturn.OrderByDescending(o => o.PayerUtin).ToList(), request.Page ?? 1, request.PageSize ?? 10);

                return !nonRemittedMainReturn.Any() ? new Response<List<TaxPayerDetails>>
                {
                    Succeeded = false,
                    Message = "Record not found!"
                } :
                     new Response<List<TaxPayerDetails>>
                     {
                         Succeeded = true,
                         Data = data,
                         Meta = new PaginationMetaData(count, request.Page ?? 1, request.PageSize ?? 10)
                     };
            }

            // Any A, B, C or 5 entry selects this mode. It lists every taxpayer whose type matches
            // any entry, with only PayerUtin filled and without using the merchant's returns
            // fetched above.
            if (request.PayerType is not null && request.PayerType.Intersect(["A", "B", "C", "5"]).Any())
            {
                nonRemittedMainReturn = await _context.Taxpayers
                .Where(x => request.PayerType.Any(y => y.Equals(x.TaxPayerTypeID.ToString()))).Select(x => new TaxPayerDetails
                {
                    PayerUtin = x.PayerUtin,
                })
                .ToListAsync(cancellationToken);

                var (data, count) = Paginate(nonRemittedMainReturn.OrderByDescending(o => o.PayerUtin).ToList(), request.Page ?? 1, request.PageSize ?? 10);
                return !nonRemittedMainReturn.Any() ? new Response<List<TaxPayerDetails>>
                {
                    Succeeded = false,
                    Message = "Record not found!"
                } :
                new Response<List<TaxPayerDetails>>
                {
                    Succeeded = true,
                    Data = data,
                    Meta = new PaginationMetaData(count, request.Page ?? 1, request.PageSize ?? 10)
                };
            }

            // The default mode keeps returns with a non-null AgentUtin that are not on the
            // high-net-worth list.
            nonRemittedMainReturn = mainReturnReceived
                .Where(t => t.AgentUtin is not null && !highNetworthPayerList.Any(x => x.TaxPayerUtin == t.AgentUtin)).Select(x => new TaxPayerDetails
                {
                    PayerUtin = x.AgentUtin,
                    PayerName = x.PayerName ?? "",
                    AssessmentRefNo = x.AssessmentRefNo,
                    CumulativeTaxDue = x.TotalAmount,
                    CumulativeAmountPaid = x.BalBroughtForwards,
                    OutstandingBalance = x.BalCarriedForwards
                }).ToList();

            var (data2, count2) = Paginate(nonRemittedMainReturn.OrderByDescending(o => o.PayerUtin).ToList(), request.Page ?? 1, request.PageSize ?? 10);

            return !nonRemittedMainReturn.Any() ? new Response<List<TaxPayerDetails>>
            {
                Succeeded = false,
                Message = "Record not found!"
            } :
                     new Response<List<TaxPayerDetails>>
                     {
                         Succeeded = true,
                         Data = data2,
                         Meta = new PaginationMetaData(count2, request.Page ?? 1, request.PageSize ?? 10)
                     };
        }

        /// <summary>
        /// The page-th slice of pageSize items (pages count from 1) and the number of items in
        /// source.
        /// </summary>
        private static (List<T> data, int count) Paginate<T>(List<T> source, int page, int pageSize)
        {
            // Skips (page - 1) * pageSize items and takes pageSize, while count is always the full
            // source size. For example, 25 items with page 3 and size 10 give items 21 to 25 and a
            // count of 25. A page past the end gives an empty list, and page 0 or below skips
            // nothing, so it returns the same slice as page 1.
            return (source.Skip((page - 1) * pageSize).Take(pageSize).ToList(), source.Count);
        }
        }
        }
