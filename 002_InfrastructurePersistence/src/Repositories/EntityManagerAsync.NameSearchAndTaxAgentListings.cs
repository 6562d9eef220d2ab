/*
 * Searches payers by a name fragment across individual, organisation and ad hoc registrations,
 * marks tax agents and taxpayers as downloaded, and lists tax agents, taxpayers and registration
 * requests. Raw SQL batches and stored procedures run through Dapper on connections built by
 * _dapper from connection strings in _appSettings. Flag updates and entity lists go through the EF
 * context _context, and entities are turned into DTOs with _mapper. Every method hands its outcome
 * back in a Response wrapper whose Succeeded, Message and Data fields the caller reads.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using AutoMapper;
using Dapper;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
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
        /// <summary>
        /// Runs three SELECTs in one batch on the default connection and concatenates their rows
        /// into one PayerInfoDto list: individuals first, then organisations, then ad hoc payers. A
        /// name matching in more than one source appears once per source.
        /// </summary>
        public async Task<List<PayerInfoDto>> ReturnPayerDetailsBySingleNameOnlyBeforeAsync(string payerIdentity, CancellationToken cancellationToken)
        {
            // COALESCE turns each missing name or address part into an empty string so the '+'
            // concatenation yields text instead of NULL; e.g. title NULL, surname 'Ade', first
            // name 'Bola', other name NULL gives ' Ade Bola ' with the separating spaces kept.
            // LIKE '%' + @payerIdentity + '%' matches the fragment anywhere in the column, and an
            // empty fragment becomes '%%', which matches every non-null value. Individuals are
            // matched on Surname or OtherName only, not FirstName. The LEFT JOINs keep a
            // registration with no contact, address or phone, but yield one row per joined
            // telephone or contact person. Ad hoc rows need a matching LGA because of the INNER
            // JOIN.
            var myQuery = "SELECT COALESCE (CourtesyTitle, '') as CourtesyTitle, COALESCE (Surname, '') as Surname, COALESCE (FirstName, '') as FirstName, COALESCE (OtherName, '') as OtherName, COALESCE (CourtesyTitle, '') + ' ' + COALESCE (Surname, '') + ' ' + COALESCE (FirstName, '') + ' ' + COALESCE (OtherName, '') AS PayerName, " +
                "PayerUtin AS UTIN, COALESCE (Address1, '') + ' ' + COALESCE (Address2, '') AS Address, Email, FENROTORTin, PhoneNo1 AS TelephoneNumber, Taxpayer.MerchantCode, LGA.StateId, Address.TownID, NULL AS BusinessTypeId, NULL AS BusinessOwnshipID, " +
                "Address.LgaId, LgaName, 'Ind' PayerType, 'False' AS IsPramary, 'False' AS IsParent, StaffNumber, NULL AS CACNumber, RegTypeCode, Address.RevenueOfficeID, RevenueOfficeName, DateCreated, TaxAgentReferenceNumber, FENROTORTin FROM Registration.Taxpayer " +
                "LEFT JOIN Registration.Individualcontact " +
                "ON Individualcontact.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber LEFT JOIN Registration.Address ON Address.AddressID = Individualcontact.AddressID LEFT JOIN Setting.Telephone ON Telephone.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber " +
                "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID where Surname LIKE '%' + @payerIdentity + '%' OR OtherName LIKE '%' + @payerIdentity + '%';" +
                "SELECT " +
                "OrganizationName AS PayerName, TaxAgent.Email, TaxAgent.IsPramary, TaxAgent.IsParent, TaxAgent.BusinessTypeID AS BusinessTypeId, TaxAgent.BusinessOwnshipID AS BusinessOwnshipId, ContactPerson.Name AS ContactName, ContactPerson.Email AS ContactPersonEmail, TaxAgentTIN AS UTIN, COALESCE (Address1, '') + ' ' + COALESCE (Address2, '') AS Address, MobileLine AS TelephoneNumber, TaxAgent.MerchantCode, LGA.StateId, Address.TownID, Address.LgaId, LgaName, " +
                "'org' PayerType, StaffNumber, RegistrationNumber AS CACNumber, RegTypeCode, Address.RevenueOfficeID, RevenueOfficeName, DateCreated, Organizatiocontact.TaxAgentReferenceNumber, FENROTORTin FROM Registration.TaxAgent " +
                "LEFT JOIN Registration.Organizatiocontact ON Organizatiocontact.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber LEFT JOIN Registration.ContactPerson ON ContactPerson.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber LEFT JOIN Registration.Address ON Address.AddressID = Organizatiocontact.AddressID " +
                "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID where OrganizationName LIKE '%' + @payerIdentity + '%';" +
                "SELECT PayerName, STIN AS UTIN, Address, ContactName, RegistrationNumber AS CACNumber, 'False' AS IsPramary, 'False' AS IsParent, Email, JTBTIN AS FENROTORTin, PhoneNumber AS TelephoneNumber, MerchantCode, AdhocReg.StateId, NULL AS TownID, AdhocReg.LgaId, LgaName, " +
                "BusinessTypeId, BusinessOwnshipID AS BusinessOwnshipId, 'Adhoc' PayerType, 0, NULL, 'AD' AS RegTypeCode, NULL AS RevenueOfficeID, NULL AS RevenueOfficeName, NULL AS DateCreated, NULL AS TaxAgentReferenceNumber, NULL AS FENROTORTin " +
                "FROM Registration.AdhocReg INNER JOIN " +
                "Setting.LGA ON LGA.LgaId = AdhocReg.LgaId where PayerName LIKE '%' + @payerIdentity + '%';";
            // Dapper binds the property payerIdentity to @payerIdentity, so the search text goes
            // to the server as a parameter value, not as part of the SQL text.
            var param = new { payerIdentity };
            var result = new List<PayerInfoDto>();
            // The connection is disposed when the method returns; the grid reader below is
            // disposed first, at the end of its block.
            using var connection = _dapper.GetDbconnection(_appSettings.DefaultConnection);
            // QueryMultipleAsync sends the whole batch at once and returns a reader over its
            // result sets, which must be consumed in the order the SELECTs appear.
            using (var multi = await connection.QueryMultipleAsync(myQuery, param).ConfigureAwait(false))
            {
                // Each ReadAsync takes the next result set in batch order, so these three reads
                // line up with the individual, organisation and ad hoc SELECTs. Columns bind to
                // PayerInfoDto properties by their alias names.
                var individualPayer = await multi.ReadAsync<PayerInfoDto>();
                var agentpayer = await multi.ReadAsync<PayerInfoDto>();
                var adhocpayer = await multi.ReadAsync<PayerInfoDto>();
                // The order of these AddRange calls fixes the order of the returned list.
                result.AddRange(individualPayer);
                result.AddRange(agentpayer);
                result.AddRange(adhocpayer);
            }
            return result;
        }

        /// <summary>
        /// Performs the same three-source name search and merge as
        /// ReturnPayerDetailsBySingleNameOnlyBeforeAsync. Its individual SELECT also returns
        /// DateofBirth.
        /// </summary>
        public async Task<List<PayerInfoDto>> ReturnPayerDetailsBySingleNameOnlyAsync(string payerIdentity, CancellationToken cancellationToken)
        {
            // The literal PayerType values 'Ind', 'org' and 'Adhoc' tag which source each merged
            // row came from. Individuals and ad hoc rows get the fixed text 'False' for IsPramary
            // and IsParent, while organisations take those values from their TaxAgent row. Ad hoc
            // rows always carry RegTypeCode 'AD' and NULL office, date and reference columns. A
            // NULL @payerIdentity makes every LIKE pattern NULL, so no row matches and the list
            // comes back empty.
            var myQuery = @"
                -- Individual Payers
                SELECT 
                    COALESCE(CourtesyTitle, '') AS CourtesyTitle,
                    COALESCE(Surname, '') AS Surname,
                    COALESCE(FirstName, '') AS FirstName,
                    COALESCE(OtherName, '') AS OtherName,
                    COALESCE(CourtesyTitle, '') + ' ' + COALESCE(Surname, '') + ' ' + COALESCE(FirstName, '') + ' ' + COALESCE(OtherName, '') AS PayerName,
                    PayerUtin AS UTIN,
                    COALESCE(Address1, '') + ' ' + COALESCE(Address2, '') AS Address,
                    Email,
                    FENROTORTin,
                    DateofBirth,
                    PhoneNo1 AS TelephoneNumber,
                    Taxpayer.MerchantCode,
                    LGA.StateId,
                    Address.TownID,
                    NULL AS BusinessTypeId,
                    NULL AS BusinessOwnshipID,
                    Address.LgaId,
                    LgaName,
                    'Ind' AS PayerType,
                    'False' AS IsPramary,
                    'False' AS IsParent,
                    StaffNumber,
                    NULL AS CACNumber,
                    RegTypeCode,
                    Address.RevenueOfficeID,
                    RevenueOfficeName,
                    DateCreated,
                    TaxAgentReferenceNumber
                FROM Registration.Taxpayer
                LEFT JOIN Registration.Individualcontact ON Individualcontact.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber
                LEFT JOIN Registration.Address ON Address.AddressID = Individualcontact.AddressID
                LEFT JOIN Setting.Telephone ON Telephone.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber
                LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId
                LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID
                WHERE Surname LIKE '%' + @payerIdentity + '%' 
                OR OtherName LIKE '%' + @payerIdentity + '%';

                -- Organization Payers
                SELECT 
                    OrganizationName AS PayerName,
                    TaxAgent.Email,
                    TaxAgent.IsPramary,
                    TaxAgent.IsParent,
                    TaxAgent.BusinessTypeID AS BusinessTypeId,
                    TaxAgent.BusinessOwnshipID AS BusinessOwnshipId,
                    ContactPerson.Name AS ContactName,
                    ContactPerson.Email AS ContactPersonEmail,
                    TaxAgentTIN AS UTIN,
                    COALESCE(Address1, '') + ' ' + COALESCE(Address2, '') AS Address,
                    MobileLine AS TelephoneNumber,
                    TaxAgent.MerchantCode,
                    LGA.StateId,
                    Address.TownID,
                    Address.LgaId,
                    LgaName,
                    'org' AS PayerType,
                    StaffNumber,
                    RegistrationNumber AS CACNumber,
                    RegTypeCode,
                    Address.RevenueOfficeID,
                    RevenueOfficeName,
                    DateCreated,
                    Organizatiocontact.TaxAgentReferenceNumber,
                    FENROTORTin
                FROM Registration.TaxAgent
                LEFT JOIN Registration.Organizatiocontact ON Organizatiocontact.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber
                LEFT JOIN Registration.ContactPerson ON ContactPerson.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber
                LEFT JOIN Registration.Address ON Address.AddressID = Organizatiocontact.AddressID
                LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId
                LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID
                WHERE OrganizationName LIKE '%' + @payerIdentity + '%';

                -- Adhoc Payers
                SELECT 
                    PayerName,
                    STIN AS UTIN,
                    Address,
                    ContactName,
                    RegistrationNumber AS CACNumber,
                    'False' AS IsPramary,
                    'False' AS IsParent,
                    Email,
                    JTBTIN AS FENROTORTin,
                    PhoneNumber AS TelephoneNumber,
                    MerchantCode,
                    AdhocReg.StateId,
                    NULL AS TownID,
                    AdhocReg.LgaId,
                    LgaName,
                    BusinessTypeId,
                    BusinessOwnshipID AS BusinessOwnshipId,
                    'Adhoc' AS PayerType,
                    0,
                    NULL,
                    'AD' AS RegTypeCode,
                    NULL AS RevenueOfficeID,
                    NULL AS RevenueOfficeName,
                    NULL AS DateCreated,
                    NULL AS TaxAgentReferenceNumber,
                    NULL AS FENROTORTin
                FROM Registration.AdhocReg
                INNER JOIN Setting.LGA ON LGA.LgaId = AdhocReg.LgaId
                WHERE PayerName LIKE '%' + @payerIdentity + '%';";

            // Bound by name to @payerIdentity in all three SELECTs.
            var param = new { payerIdentity };
            var result = new List<PayerInfoDto>();

            // The default connection is used here, while the external listings further down use
            // AlphaConnection.
            using var connection = _dapper.GetDbconnection(_appSettings.DefaultConnection);
            using (var multi = await connection.QueryMultipleAsync(myQuery, param).ConfigureAwait(false))
            {
                // Read order must follow the SELECT order above: individual, organisation, ad hoc.
                var individualPayer = await multi.ReadAsync<PayerInfoDto>();
                var agentPayer = await multi.ReadAsync<PayerInfoDto>();
                var adhocPayer = await multi.ReadAsync<PayerInfoDto>();

                // The result lists individuals first, then organisations, then ad hoc payers.
                result.AddRange(individualPayer);
                result.AddRange(agentPayer);
                result.AddRange(adhocPayer);
            }

            return result;
        }

        /// <summary>
        /// Marks each tax agent named by TIN in the request as downloaded and keeps a StatusDetails
        /// entry per request item: StatusId 1 when saved, -1 when not found or not saved. Succeeded
        /// and Message only reflect the last item processed, while the status list keeps all of
        /// them. An empty collection leaves Succeeded, Message and Data unassigned.
        /// </summary>
        public async Task<Application.Response<UpdateAllPayerResponse>> UpdateAllTaxAgentRecordDownloaded(UpdateAllTaxAgentRecordDownloadedCommand request, CancellationToken cancellationToken)
        {
            var response = new Application.Response<UpdateAllPayerResponse>();
            // This first instance is never used; every branch replaces it with a fresh object
            // before adding it to the list.
            var allTaxPayerUpdate = new StatusDetails();
            var allTaxPayerUpdateList = new List<StatusDetails>();
            // Each branch rebuilds this wrapper around the same list, so response.Data always
            // exposes every status gathered so far.
            var data = new UpdateAllPayerResponse();
            try
            {


                // A null collection makes the foreach throw, which the catch below turns into a
                // failed response.
                foreach (var item in request.collectionReportUpdateDetails)
                {
                    // Only agents still flagged as not downloaded are fetched, so a TIN whose
                    // records were all flagged before is reported as not found. If a TIN has two
                    // unflagged rows and appears twice in the request, the first pass flags one
                    // row, the second pass flags the other, and a third occurrence reports not
                    // found.
                    var checkAgentTin = await _context.TaxAgents.Where(x => x.TaxAgentTin == item.TaxAgentTIN && x.IsDownloadedToPdms == false).ToListAsync(cancellationToken).ConfigureAwait(false);
                    if (checkAgentTin.Any() != true)
                    {
                        response.Succeeded = false;
                        response.Message = "Tax Agent Reference No. Not Found.";
                         allTaxPayerUpdate = new StatusDetails();
                        allTaxPayerUpdate.StatusMessage = "Tax Agent Reference No. Not Found.";
                         allTaxPayerUpdate.StatusId = -1;
                        allTaxPayerUpdate.ReferenceNumber = item.TaxAgentTIN;
                        allTaxPayerUpdateList.Add(allTaxPayerUpdate);
                        data = new UpdateAllPayerResponse { statusDetails = allTaxPayerUpdateList, };
                        response.Data = data;
                    }
                    else
                    {
                        // Only one matched record is flagged per request item. With no OrderBy,
                        // which row comes first is up to the database.
                        var taxAgent = checkAgentTin.FirstOrDefault();
                        if (taxAgent != null && taxAgent.IsDownloadedToPdms == false)
                        {
                            taxAgent.IsDownloadedToPdms = true;
                            // Each item is saved on its own, so items processed before a later
                            // failure stay flagged. A count of zero gives this item a -1 status,
                            // and the loop continues.
                            if (await _context.SaveChangeAsync(cancellationToken) > 0)
                            {
                                response.Succeeded = true;
                                response.Message = "Record updated successfully.";
                                 allTaxPayerUpdate = new StatusDetails();
                                allTaxPayerUpdate.StatusMessage = "Record updated successfully.";
                                 allTaxPayerUpdate.StatusId = 1;
                                allTaxPayerUpdate.ReferenceNumber = item.TaxAgentTIN;
                                allTaxPayerUpdateList.Add(allTaxPayerUpdate);
                                data = new UpdateAllPayerResponse { statusDetails = allTaxPayerUpdateList, };
                                response.Data = data;
                            }
                            else
                            {
                                response.Succeeded = false;
                                response.Message = "Unable to update record.";
                                allTaxPayerUpdate = new StatusDetails();
                                allTaxPayerUpdate.StatusMessage = "Unable to update record.";
                                allTaxPayerUpdate.StatusId = -1;
                                allTaxPayerUpdate.ReferenceNumber = item.TaxAgentTIN;
                                allTaxPayerUpdateList.Add(allTaxPayerUpdate);
                                data = new UpdateAllPayerResponse { statusDetails = allTaxPayerUpdateList, };
                                response.Data = data;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception drops Data, including statuses for items that were already saved.
                // Message comes only from the inner exception, so an exception without one leaves
                // Message null.
                ex.Output();
                response.Succeeded = false;
                response.Message = ex.InnerException?.Message;
                response.Data = null;
                return response;
            }
            return response;
        }

        /// <summary>
        /// Applies the same per-item flag-and-report flow to taxpayers. Each taxpayer is matched on
        /// PayerUtin with IsDownloadedToPDMS still false. Succeeded and Message reflect the last
        /// item, while statusDetails keeps every item's result.
        /// </summary>
        public async Task<Application.Response<UpdateAllPayerResponse>> UpdateAllTaxPayerRecordDownloaded(UpdateAllTaxPayerRecordDownloadedCommand request, CancellationToken cancellationToken)
        {
            var response = new Application.Response<UpdateAllPayerResponse>();
            var allTaxPayerUpdate = new StatusDetails();
            var allTaxPayerUpdateList = new List<StatusDetails>();
            var data = new UpdateAllPayerResponse();
            try
            {


                foreach (var item in request.collectionReportUpdateDetails)
                {
                    // Only unflagged taxpayers are fetched; a TIN that is already fully flagged,
                    // or unknown, produces the not-found status.
                    var checkPayerTin = await _context.Taxpayers.Where(x => x.PayerUtin == item.TaxPayerTIN && x.IsDownloadedToPDMS == false).ToListAsync(cancellationToken).ConfigureAwait(false);
                    if (checkPayerTin.Any() != true)
                    {
                        response.Succeeded = false;
                        response.Message = "Tax Payer Reference No. Not Found.";
                        allTaxPayerUpdate = new StatusDetails();
                        allTaxPayerUpdate.StatusMessage = "Tax Payer Reference No. Not Found.";
                        allTaxPayerUpdate.StatusId = -1;
                        allTaxPayerUpdate.ReferenceNumber = item.TaxPayerTIN;
                        allTaxPayerUpdateList.Add(allTaxPayerUpdate);
                        data = new UpdateAllPayerResponse { statusDetails = allTaxPayerUpdateList, };
                        response.Data = data;
                    }
                    else
                    {
                        // Only the first matching taxpayer is flagged for each request item, and
                        // which row that is depends on database order.
                        var taxPayer = checkPayerTin.FirstOrDefault();
                        if (taxPayer != null && taxPayer.IsDownloadedToPDMS == false)
                        {
                            taxPayer.IsDownloadedToPDMS = true;
                            // Each item commits separately; a zero count marks the item -1 but
                            // does not stop the loop.
                            if (await _context.SaveChangeAsync(cancellationToken) > 0)
                            {
                                response.Succeeded = true;
                                response.Message = "Record updated successfully.";
                                allTaxPayerUpdate = new StatusDetails();
                                allTaxPayerUpdate.StatusMessage = "Record updated successfully.";
                                allTaxPayerUpdate.StatusId = 1;
                                allTaxPayerUpdate.ReferenceNumber = item.TaxPayerTIN;
                                allTaxPayerUpdateList.Add(allTaxPayerUpdate);
                                data = new UpdateAllPayerResponse { statusDetails = allTaxPayerUpdateList, };
                                response.Data = data;
                            }
                            else
                            {
                                response.Succeeded = false;
                                response.Message = "Unable to update record.";
                                allTaxPayerUpdate = new StatusDetails();
                                allTaxPayerUpdate.StatusMessage = "Unable to update record.";
                                allTaxPayerUpdate.StatusId = -1;
                                allTaxPayerUpdate.ReferenceNumber = item.TaxPayerTIN;
                                allTaxPayerUpdateList.Add(allTaxPayerUpdate);
                                data = new UpdateAllPayerResponse { statusDetails = allTaxPayerUpdateList, };
                                response.Data = data;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // On any exception Data is cleared, and Message is null unless the exception has
                // an inner exception.
                ex.Output();
                response.Succeeded = false;
                response.Message = ex.InnerException?.Message;
                response.Data = null;
                return response;
            }
            return response;
        }

        /// <summary>
        /// Pages through tax agents using the Efiling stored procedure on the Alpha connection. The
        /// numeric status filter becomes the text the procedure expects: 1 is Pending, 2 Approved,
        /// 3 Rejected, and any other value is All. The procedure must return a page of rows
        /// followed by a single total count.
        /// </summary>
        public async Task<Response<TaxAgentResponse>> GetAllTaxAgentForExternalPartyAsync(GetAllTaxAgentForExternalPartyQuery request, CancellationToken cancellationToken)
        {
            var response = new Application.Response<TaxAgentResponse>();
            var responseDetail = new TaxAgentResponse();
            // The initial "Pending" is always overwritten by one of the branches below.
            var taxAgentStatus = "Pending";
              if (request.Status == 1)
              {
                      taxAgentStatus = "Pending";
              }
              else if (request.Status == 2)
              {
                      taxAgentStatus = "Approved";
              }
              else if (request.Status == 3)
              {
                      taxAgentStatus = "Rejected";
              }
              else
              {
                  taxAgentStatus = "All";
                }
                var filterTaxAgent = taxAgentStatus.Trim();

                // The arguments are positional, so their order here must match the procedure's
                // parameter list. request.DateTo is passed as @EndDate.
                var myQuery = "EXEC [Efiling].[spGetAllTaxAgent] @Name,@Registration,@RequestType,@RequestSource,@Status,@DateFrom,@EndDate,@Page,@PageSize";
                // A missing Name or Registration is sent as "All", and a missing RequestType or
                // RequestSource is sent as 0.
                var param = new { Name = request.Name ?? "All", Registration = request.Registration ?? "All", RequestType = request.RequestType ?? 0, RequestSource = request.RequestSource ?? 0, Status = filterTaxAgent, DateFrom = request.DateFrom, EndDate = request.DateTo, Page = request.PageNumber, PageSize = request.PageSize };

                using var connection = _dapper.GetDbconnection(_appSettings.AlphaConnection);
                using var multi = await connection.QueryMultipleAsync(myQuery, param).ConfigureAwait(false);
                // Rows come from the first result set and the total count from the second.
                // ReadFirstAsync throws if the second set has no row, and nothing here catches
                // that.
                var items = await multi.ReadAsync<TaxAgentResult>();
                var totalCount = await multi.ReadFirstAsync<int>();

                // Success depends on the total count, not on the page: a page past the end with a
                // positive total still reports success with an empty result list. On failure Data
                // is left unassigned.
                if (items != null && totalCount > 0)
                {
                    responseDetail.result = items.ToList();
                    responseDetail.TotalCount = totalCount;
                    response.Data = responseDetail;
                    response.Succeeded = true;
                    response.Message = "Record Retrieved Successfully";
                }
                else
                {
                    response.Succeeded = false;
                    response.Message = "Record Not Found";
                }
                return response;
        }

        /// <summary>
        /// Pages through taxpayers via spGetAllTaxPayers on the Alpha connection. It uses the same
        /// mapping of status 1, 2 and 3 to Pending, Approved and Rejected, with every other value
        /// mapped to All. Rows and the total count are read in that order.
        /// </summary>
        public async Task<Response<TaxPayerResponse>> GetAllTaxPayerForExternalPartyAsync(GetAllTaxPayerForExternalPartyQuery request, CancellationToken cancellationToken)
        {
            var response = new Application.Response<TaxPayerResponse>();
            var responseDetail = new TaxPayerResponse();
            var taxPayerStatus = "Pending";
              if (request.Status == 1)
              {
                              taxPayerStatus = "Pending";
              }
              else if (request.Status == 2)
              {
                            taxPayerStatus = "Approved";
              }
              else if (request.Status == 3)
              {
                            taxPayerStatus = "Rejected";
              }
            else
            {
                taxPayerStatus = "All";
            }
            var filterTaxPayer= taxPayerStatus.Trim();

            // Positional arguments must follow the procedure's parameter order; DateTo is bound to
            // @EndDate.
            var myQuery = "EXEC  [Efiling].[spGetAllTaxPayers] @Name,@Registration,@RequestType,@RequestSource,@Status,@DateFrom,@EndDate,@Page,@PageSize";
            var param = new { Name = request.Name ?? "All", Registration = request.Registration ?? "All", RequestType = request.RequestType ?? 0, RequestSource = request.RequestSource ?? 0, Status = filterTaxPayer, DateFrom = request.DateFrom, EndDate = request.DateTo, Page = request.PageNumber, PageSize = request.PageSize };

            using var connection = _dapper.GetDbconnection(_appSettings.AlphaConnection);
            using var multi = await connection.QueryMultipleAsync(myQuery, param).ConfigureAwait(false);
            // The first result set is the page of rows and the second a single count; a missing
            // count row makes ReadFirstAsync throw.
            var items = await multi.ReadAsync<TaxPayerResult>();
            var totalCount = await multi.ReadFirstAsync<int>();

            // Only totalCount decides success; results is filled from the page even when that page
            // is empty.
            if (items != null && totalCount > 0)
            {
                responseDetail.results = items.ToList();
                responseDetail.TotalCount = totalCount;
                response.Data = responseDetail;
                response.Succeeded = true;
                response.Message = "Record Retrieved Successfully";
            }
            else
            {
                response.Succeeded = false;
                response.Message = "Record Not Found";
            }
            return response;
        }

        /// <summary>
        /// Lists top-level tax agents: those marked as parents, with no parent TIN and with a TIN
        /// of their own. Rows are loaded first and then mapped in memory. An empty result sets
        /// Succeeded to false but still returns the empty list in Data.
        /// </summary>
        public async Task<Response<List<TaxAgentDto>>> GetMainTaxAgents(GetTaxAgentQuery request, CancellationToken cancellationToken)
        {
            var response = new Response<List<TaxAgentDto>>();

            // Query the database for tax agents
            var taxAgents = await _context.TaxAgents.Where(x => x.IsParent == true && x.ParentTaxAgentTin == null && x.TaxAgentTin != null)
                                            .ToListAsync(cancellationToken);
            var taxAgentDtos = _mapper.Map<List<TaxAgentDto>>(taxAgents);


            response.Succeeded = taxAgentDtos.Any();
            response.Message = taxAgentDtos.Any() ? "Record Retrieved Successfully" : "No Record Found!";
            response.Data = taxAgentDtos;

            return response;
        }

        /// <summary>
        /// Builds a deferred query of inactive tax agents projected to reference number, name and
        /// TIN; nothing runs against the database here. The query executes when the caller
        /// enumerates Data, so the context must still be usable then. Succeeded is always true,
        /// because no rows have been read at this point.
        /// </summary>
        public Response<IQueryable<TaxAllAgentDto>> GetAllTaxAgents(GetAllTaxAgentQuery request, CancellationToken cancellationToken)
        {
            var response = new Response<IQueryable<TaxAllAgentDto>>();

            // Query the database for tax agents
            var taxAgents = _context.TaxAgents
                .Where(x => x.IsActive == false)
                .Select(a => new TaxAllAgentDto
                {
                    TaxAgentReferenceNumber = a.TaxAgentReferenceNumber, // Map TaxAgentReferenceNumber
                    OrganizationName = a.OrganizationName, // Map OrganizationName
                    TaxAgentUtin = a.TaxAgentTin // Map TaxAgentUtin
                })
                .AsQueryable();

            response.Data = taxAgents;
            response.Succeeded = true;
            response.Message = "Tax agents retrieved successfully.";

            // Return the response
            return response;
        }

        public async Task<Response<TaxAgentCountDto>> GetTaxAgentsByTaxAgentTin(GetTaxAgentByTaxAgentTINQuery request, CancellationToken cancellationToken)
        {
            var response = new Response<TaxAgentCountDto>();
            var taxAgentTIN = request.TaxAgentTIN;

            var myQuery = "[Taxpayer].[spGetTaxAgents]";
            var param = new { TaxAgentUtin = taxAgentTIN };

            using var connection = _dapper.GetDbconnection(_appSettings.AlphaConnection);
            using var multi = await connection.QueryMultipleAsync(myQuery, param, commandType: CommandType.StoredProcedure).ConfigureAwait(false);
            var taxAgentCount = await multi.ReadFirstOrDefaultAsync<int>();

            var agentCountData = new TaxAgentCountDto { TaxAgentCount = taxAgentCount };

            response.Data = agentCountData;
            response.Succeeded = true;
            response.Message = "Tax agents count by tax agent tin retrieved successfully!";

            return response;
        }

        /// <summary>
        /// Returns this calendar year's APPROVED or PENDING registration requests for one agent TIN
        /// and risk register. The year comes from the server's local clock, so a request created
        /// late in one year drops out of the results once the year changes. The status comparison
        /// is against exact literals, so case handling follows the database collation.
        /// </summary>
        public async Task<Response<List<TaxAgentRegistrationRequestDto>>> GetAllTaxAgentRegistrationAsync(GetTaxAgentRegistrationQuery request, CancellationToken cancellationToken)
        {
            var currentYear = DateTime.Now.Year;

            var response = new Response<List<TaxAgentRegistrationRequestDto>>();
            var registrationRequests = await _context.TaxAgentRegistrationRequests.Where(x => x.TaxAgentTin == request.TaxAgentTIN
                                                        && x.WorkFlowRiskRegisterId == request.WorkFlowRiskRegisterId && x.DateCreated.Year == currentYear
                                                        && (x.Status == "APPROVED" || x.Status == "PENDING")).ToListAsync(cancellationToken);
            var taxAgentDto = _mapper.Map<List<TaxAgentRegistrationRequestDto>>(registrationRequests);
            response.Data = taxAgentDto;
            response.Succeeded = true;
            response.Message = "Tax Agent Returned Successfully";
            return response;
        }

        /// <summary>
        /// Filters registration requests to APPROVED. Mapping to a List enumerates the query, so
        /// all approved rows load here. AsQueryable then wraps that in-memory list, and any
        /// filtering the caller adds runs in memory rather than in SQL.
        /// </summary>
        public async Task<Response<IQueryable<ViewTaxAgentDto>>> GetAllTaxAgentFromRegistrationAsync(GetTaxAgentFromRegistrationQuery request, CancellationToken cancellationToken)
        {
            var status = "APPROVED";
            var registrationRequests = _context.TaxAgentRegistrationRequests.Where(x => x.Status == status).AsQueryable();

            var response = new Response<IQueryable<ViewTaxAgentDto>>();

            response.Data = _mapper.Map<List<ViewTaxAgentDto>>(registrationRequests).AsQueryable();
            response.Succeeded = true;
            response.Message = "Tax Agent Retreived Successfully.";
            return response;


        }

        /// <summary>
        /// Returns a fixed in-memory list of four payer types and their codes; the request is not
        /// read. The list is never empty, so Succeeded is always true.
        /// </summary>
        public Response<List<PayerTypesDto>> GetPayerTypes(GetPayerTypesQuery request, CancellationToken cancellationToken)
        {
            var response = new Response<List<PayerTypesDto>>();

            var projections = new List<PayerTypesDto> {
                new PayerTypesDto{ RegTypeCode = "DA", RegName = "Self Employed"},
                new PayerTypesDto{ RegTypeCode = "PA", RegName = "Employed"},
                new PayerTypesDto{ RegTypeCode = "PEN", RegName = "Pensioner"},
                new PayerTypesDto{ RegTypeCode = "ST", RegName = "Student"},
            };
            response.Succeeded = projections.Any();
            response.Message = projections.Any() ? "Record Retrieved Successfully" : "No Record Found!";
            response.Data = projections;

            return response;
        }

        /// <summary>
        /// Lists branch tax agents: non-parent agents with no parent TIN whose MerchantCode equals
        /// the configured merchant code. Unlike GetMainTaxAgents, it restricts results by merchant
        /// code. An empty list sets Succeeded to false but is still returned in Data.
        /// </summary>
        public async Task<Response<List<TaxAgentDto>>> GetBranchTaxAgents(GetBranchTaxAgentQuery request, CancellationToken cancellationToken)
        {
            var response = new Response<List<TaxAgentDto>>();

            // Query the database for tax agents
            var taxAgents = await _context.TaxAgents.Where(x => x.IsParent == false && x.ParentTaxAgentTin == null && x.MerchantCode == _appSettings.MerchantCode).ToListAsync(cancellationToken);
            var taxAgentDtos = _mapper.Map<List<TaxAgentDto>>(taxAgents);

            response.Succeeded = taxAgentDtos.Any();
            response.Message = taxAgentDtos.Any() ? "Record Retrieved Successfully" : "No Record Found!";
            response.Data = taxAgentDtos;

            return response;
        }
    }
}
