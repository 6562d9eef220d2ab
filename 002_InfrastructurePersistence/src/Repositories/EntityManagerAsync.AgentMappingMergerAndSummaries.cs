/*
 * Maps branch tax agents to a main agent, unmaps them, merges a duplicate agent into a main one,
 * and reads per-agent totals from the assessment, collection and annual-return stores. Mapping and
 * unmapping go through the EF context `_context`. The merger mixes EF lookups with Dapper SQL on
 * `_appSettings.DefaultConnection`, runs four clean-up routines, writes a `PayerCleanUpRecords`
 * log and only then removes the merged agent. The read methods send parameterised SQL through
 * `_dapper`, each to the connection string for its store. Every method answers with a `Response`
 * whose `Succeeded` and `Message` report the outcome.
 */
using Application;
using Application.Commands;
using Application.Dtos.TaxAgent;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Dapper;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System.Data;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Lists the non-parent agents of the configured merchant whose `ParentTaxAgentTIN` equals
        /// the requested main TIN, read from the `ViewTaxAgent` view.
        /// </summary>
        public async Task<Response<List<ViewTaxAgent>>> GetMappedAgents(GetMappedAgentQuery request, CancellationToken cancellationToken)
        {
            Response< List<ViewTaxAgent>> response = new Response<List<ViewTaxAgent>>();

            var sql = "SELECT * FROM [dbo].[ViewTaxAgent] WHERE MerchantCode = @MerchantCode " +
                      "AND IsParent=0 AND ParentTaxAgentTIN = @ParentTaxAgentTIN";
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("MerchantCode", _appSettings.MerchantCode);
            parameters.Add("ParentTaxAgentTIN", request.MainTaxAgentTIN);
            var result = await _dapper.GetAllAsync<ViewTaxAgent>(sql, parameters, CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);

            // An empty result is reported as a failure, but `Data` still carries the empty list.
            response.Succeeded = result.Any();
            response.Message = result.Any() ? "Record Retrieved Successfully" : "No Record Found!";
            response.Data = result;

            return response;
        }

        /// <summary>
        /// Two passes: the first checks every requested pair, and the second writes only pairs that
        /// passed and are not already mapped.
        /// </summary>
        public async Task<Response<object>> CreateAgentMapping(CreateTaxAgentMappingCommand request, CancellationToken cancellationToken)
        {
            Response<object> response = new Response<object>();

            //Get list of agent mappings that exist
            var mappingExist = new List<TaxAgentMappingDTO>();
            // Each error entry carries only the TIN that failed; the other TIN is left unset.
            var validationErr = new List<TaxAgentMappingDTO>();

            // A `return` inside this lambda ends only the current item. A pair whose main TIN is
            // unknown is not checked further, so its branch TIN is never tested.
            request.model.ForEach(x =>
            {
                // These checks run synchronously, with one database round trip per check for each
                // pair.
                if (!_context.TaxAgents.Any(i => i.TaxAgentTin == x.MainTaxAgentTIN))
                {
                    validationErr.Add(new TaxAgentMappingDTO { MainTaxAgentTIN = x.MainTaxAgentTIN });
                    return;
                }
                if (!_context.TaxAgents.Any(i => i.TaxAgentTin == x.BranchTaxAgentTIN))
                {
                    validationErr.Add(new TaxAgentMappingDTO { BranchTaxAgentTIN = x.BranchTaxAgentTIN });
                    return;
                }
                // Only audit rows with `IsDeleted` false count as existing, so a pair that was
                // unmapped earlier can be mapped again.
                if (_context.TaxAgentMappingAudit.Any(i => i.MainTaxagentUtin == x.MainTaxAgentTIN && i.BranchTaxAgentUtin == x.BranchTaxAgentTIN && i.IsDeleted == false))
                {
                    mappingExist.Add(new TaxAgentMappingDTO
                    {
                        MainTaxAgentTIN = x.MainTaxAgentTIN,
                        BranchTaxAgentTIN = x.BranchTaxAgentTIN,
                    });
                }
                return;
            });
            //Get distinct agent mapping list
            var mappingList = request.model.Where(m => !mappingExist.Any(e => e.BranchTaxAgentTIN == m.BranchTaxAgentTIN && e.MainTaxAgentTIN == m.MainTaxAgentTIN)).ToList();

            // Any validation error stops the whole request before anything is written, even the
            // valid pairs. The failed TINs come back in `Data`, with `Succeeded` set to true, so
            // callers tell this case apart by `Message` and `Data`.
            if (validationErr.Count > 0)
            {
                response.Succeeded = true;
                response.Message = "System couldn't validate Tax Agent TIN provided";
                response.Data = validationErr;
                return response;
            }
            // When every requested pair is already actively mapped, nothing is written. For
            // example, two pairs that are both mapped leave `mappingList` empty and return
            // "Successful!". An empty request skips this branch, saves nothing and gets the
            // failure message.
            if (mappingExist.Count > 0 && mappingList.Count == 0)
            {
                response.Succeeded = true;
                response.Message = "Successful!";
                return response;
            }

            List<TaxAgentMappingAudit> mappingObj = new List<TaxAgentMappingAudit>();
            // Each branch is pointed at its main TIN and saved immediately with `SaveChanges`, so
            // these agent updates are committed one by one before the audit rows are saved.
            mappingList.ForEach(x =>
            {
                var agentDetails = _context.TaxAgents.FirstOrDefault(i => i.TaxAgentTin == x.BranchTaxAgentTIN);
                // A branch missing here, after passing validation, gets no audit row.
                if (agentDetails != null)
                {
                    agentDetails.ParentTaxAgentTin = x.MainTaxAgentTIN;
                    _context.TaxAgents.Update(agentDetails);
                    _context.SaveChanges();

                    mappingObj.Add(new TaxAgentMappingAudit
                    {
                        MainTaxagentUtin = x.MainTaxAgentTIN,
                        BranchTaxAgentUtin = x.BranchTaxAgentTIN,
                        MappedBy = x.CreatedBy,
                    });
                }
                return;
            });
            // All new audit rows go out in one save; `MappedBy` comes from each pair's
            // `CreatedBy`.
            _context.TaxAgentMappingAudit.AddRange(mappingObj);
            var result = await _context.SaveChangeAsync(cancellationToken);

            // A count of zero from that save is reported as a failure, even though the agent
            // updates above were already committed.
            response.Succeeded = result > 0;
            response.Message = result > 0 ? "Successful!" : "Operation can't be completed, kindly try again later!";

            return response;
        }

        /// <summary>
        /// For each branch TIN, the agent must exist, must not be a parent and must have an active
        /// audit row. When all hold, the agent's parent link is cleared and the audit row is marked
        /// unmapped and deleted.
        /// </summary>
        public async Task<Response<object>> UnMapBranchTaxAgent(UnMapTaxAgentCommand request, CancellationToken cancellationToken)
        {
            Response<object> response = new Response<object>();

            var unMapObj = new List<TaxAgentMappingAudit>();
            var updateAgent = new List<TaxAgent>();

            request.BranchTaxAgentTin.ForEach(x =>
            {
                // The existence check only chooses between the two error messages below.
                var branchExist = _context.TaxAgents.FirstOrDefault(i => i.TaxAgentTin == x);
                if (branchExist != null)
                {
                    // Takes the first active audit row for the branch, whatever its main TIN.
                    var auditDetails = _context.TaxAgentMappingAudit.Where(i => i.BranchTaxAgentUtin == x && i.IsDeleted == false).FirstOrDefault();
                    // A TIN that belongs to a parent agent fails here and is reported as not yet
                    // mapped.
                    var agentDetails = _context.TaxAgents.FirstOrDefault(i => i.TaxAgentTin == x && i.IsParent == false);

                    if (auditDetails != null && agentDetails != null)
                    {
                        agentDetails.ParentTaxAgentTin = null;
                        // Modification and unmapping times use local server time.
                        agentDetails.DateModified = DateTime.Now;
                        updateAgent.Add(agentDetails);//List to update Tax Agent

                        auditDetails.UnMappedDate = DateTime.Now;
                        auditDetails.Type = "UnMapped";
                        auditDetails.IsDeleted = true;
                        auditDetails.UnMappedBy = request.Caller;
                        unMapObj.Add(auditDetails);//List to update mapping audit
                    }
                    else
                    {
                        // A later failing TIN overwrites this message, so only the last failure is
                        // named.
                        response.Succeeded = false;
                        response.Message = "Branch Tax agent Tin - " + x + " not yet mapped!";
                        return;
                    }
                }
                else
                {
                    response.Succeeded = false;
                    response.Message = "Invalid branch Tax agent Tin - " + x + "!";
                    return;
                }
            });

            // Agent and audit changes go out in one save. With no TINs nothing is pending, the
            // count is zero and the failure message is returned.
            _context.TaxAgentMappingAudit.UpdateRange(unMapObj);
            _context.TaxAgents.UpdateRange(updateAgent);
            var result = await _context.SaveChangeAsync(cancellationToken);

            // A TIN that failed above keeps its message and fails the call; the valid TINs beside
            // it are still unmapped by the save.
            if (response.Message != null)
                return response;

            // Reached only when every TIN passed.
            response.Succeeded = result > 0;
            response.Message = result > 0 ? "Agent Unmapped Successfully!" : "Operation can't be completed at the moment, kindly try again later!";

            return response;
        }
        /// <summary>
        /// Folds the compare agent into the main agent. Taxpayers are repointed, the compare
        /// agent's contact, address, contact persons and activation tags are deleted, the clean-up
        /// routines run, a log row is saved, and finally the compare agent row is removed. Only
        /// `DbUpdateException` is caught; other exceptions reach the caller.
        /// </summary>
        public async Task<Response<object>> TaxAgentMerger(TaxAgentMergerCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Single quotes are doubled and the value is wrapped in quotes to form T-SQL
                // literals for the clean-up routines; for example, ab'c becomes 'ab''c'. A null
                // value becomes '' because the `?.` yields null inside the concatenation.
                var sentMerchantCode = "'" + _appSettings.MerchantCode?.Replace("'", "''") + "'";
                var sentMainAgentUtin = "'" + request.MainTaxAgentUtin?.Replace("'", "''") + "'";
                var sentCompareTaxAgentUtin = "'" + request.CompareTaxAgentUtin?.Replace("'", "''") + "'";

                Response<object> response = new Response<object>();

                var compareTaxAgentReferenceNumber = string.Empty;

                // A missing compare agent, including one already removed by an earlier merger,
                // gets the not-found message.
                var taxAgentDetails = await _context.TaxAgents.Where(x => x.TaxAgentTin == request.CompareTaxAgentUtin).FirstOrDefaultAsync(cancellationToken);

                if (taxAgentDetails != null)
                {
                    compareTaxAgentReferenceNumber = taxAgentDetails.TaxAgentReferenceNumber;

                    // The UPDATE runs only when some taxpayer points at the compare agent's
                    // reference number.
                    var hasTaxpayers = _context.Taxpayers.Any(x => x.TaxAgentReferenceNumber == compareTaxAgentReferenceNumber);

                    if (hasTaxpayers)
                    {
                        DynamicParameters updateParameters = new DynamicParameters();
                        updateParameters.Add("MainTaxAgentRefNo", request.MainTaxAgentRefNo);
                        updateParameters.Add("CompareTaxAgentReferenceNumber", compareTaxAgentReferenceNumber);

                        // Taxpayers take the main reference number from the request as given,
                        // without a lookup. This SQL runs outside the EF context, so no later EF
                        // save can undo it.
                        var updateTaxpayers = await _dapper.ExecuteAsync(
                            "UPDATE [Registration].[Taxpayer] SET TaxAgentReferenceNumber = @MainTaxAgentRefNo " +
                            "WHERE TaxAgentReferenceNumber = @CompareTaxAgentReferenceNumber",
                            updateParameters, CommandType.Text, _appSettings.DefaultConnection
                        );
                    }

                    // Only the first contact of the main agent is read, and only to record its
                    // address text.
                    var taxAgentContact = await _context.Organizatiocontacts
                        .Where(x => x.TaxAgentReferenceNumber == request.MainTaxAgentRefNo)
                        .FirstOrDefaultAsync();

                    // The main agent's address text, which the merger keeps, for the clean-up log.
                    var retainAddress = string.Empty;

                    if (taxAgentContact != null)
                    {
                        DynamicParameters retainParameters = new DynamicParameters();
                        retainParameters.Add("AddressID", taxAgentContact.AddressID);

                        // Reads the address row by the contact's `AddressID` and keeps `Address1`.
                        var records = await _dapper.GetAsync<Domain.Entities.Address>("SELECT *  FROM [Registration].[Address] WHERE AddressID = @AddressID", retainParameters, CommandType.Text, _appSettings.DefaultConnection);
                        retainAddress = records.Address1;
                    }

                    // Only the first contact of the compare agent is removed together with its
                    // address.
                    var taxAgentContacts = await _context.Organizatiocontacts
                        .Where(x => x.TaxAgentReferenceNumber == taxAgentDetails.TaxAgentReferenceNumber)
                        .FirstOrDefaultAsync();

                    var deletedAddress = string.Empty;
                    var deletedContactPerson = string.Empty;

                    if (taxAgentContacts != null)
                    {
                        DynamicParameters addressParameters = new DynamicParameters();
                        addressParameters.Add("AddressID", taxAgentContacts.AddressID);

                        var records = await _dapper.GetAsync<Domain.Entities.Address>("SELECT *  FROM [Registration].[Address] WHERE AddressID = @AddressID", addressParameters, CommandType.Text, _appSettings.DefaultConnection);
                        deletedAddress = records.Address1;

                        // Every contact row sharing this `AddressID` is deleted before the address
                        // row itself.
                        var deleteTaxagentContact = await _dapper.ExecuteAsync(
                            "DELETE FROM [Registration].[Organizatiocontact] WHERE AddressID = @AddressID",
                            addressParameters, CommandType.Text, _appSettings.DefaultConnection
                        ).ConfigureAwait(false);

                        var deleteTaxagentAddressWithId = await _dapper.ExecuteAsync(
                            "DELETE FROM [Registration].[Address] WHERE AddressID = @AddressID",
                            addressParameters, CommandType.Text, _appSettings.DefaultConnection
                        ).ConfigureAwait(false);
                    }

                    // Contact persons and activation tags are removed by the compare agent's
                    // reference number rather than by address.
                    DynamicParameters referenceParameters = new DynamicParameters();
                    referenceParameters.Add("TaxAgentReferenceNumber", taxAgentDetails.TaxAgentReferenceNumber);

                    var deleteContactPerson = await _dapper.ExecuteAsync(
                        "DELETE FROM [Registration].[ContactPerson] WHERE TaxAgentReferenceNumber = @TaxAgentReferenceNumber",
                        referenceParameters, CommandType.Text, _appSettings.DefaultConnection
                    ).ConfigureAwait(false);

                    var deleteActivationTag = await _dapper.ExecuteAsync(
                    "DELETE FROM [Registration].[ActivationTag] WHERE TaxAgentReferenceNumber = @TaxAgentReferenceNumber",
                    referenceParameters, CommandType.Text, _appSettings.DefaultConnection
                    ).ConfigureAwait(false);

                    // The routines run in this order: collections, assessments, normalization,
                    // then tax agent. The first three take the quoted literals, while the tax
                    // agent routine takes raw TINs.
                    await RunCollectionCleanUpProcess(sentMainAgentUtin, sentCompareTaxAgentUtin, sentMerchantCode, request, taxAgentDetails.TaxAgentReferenceNumber);

                    await RunAssessmentsCleanUpProcess(sentMainAgentUtin, sentCompareTaxAgentUtin, sentMerchantCode, request, taxAgentDetails.TaxAgentReferenceNumber);

                    await RunNormalizationCleanUpProcess(sentMainAgentUtin, sentCompareTaxAgentUtin, sentMerchantCode);

                    // The name is null if the main TIN has no agent row, and that null flows into
                    // the clean-up call and the log.
                    var mainTaxAgentName = await _context.TaxAgents.Where(x => x.TaxAgentTin == request.MainTaxAgentUtin).Select(x => x.OrganizationName).FirstOrDefaultAsync(cancellationToken);

                    await RunTaxAgentCleanUpProcess(request.MainTaxAgentUtin, request.CompareTaxAgentUtin, compareTaxAgentReferenceNumber, mainTaxAgentName);

                    // The log pairs the deleted agent's TIN, name, reference number and address
                    // with the retained ones, timestamped in UTC.
                    var updatePayerCleanUpRecord = new PayerCleanUpRecords
                    {
                        RetainUtin = request.MainTaxAgentUtin,
                        DateDeleted = DateTime.UtcNow,
                        DeletedAddress = deletedAddress,
                        RetainAddress = retainAddress,
                        DeletedBy = request.CreatedBy,
                        DeletedName = taxAgentDetails.OrganizationName,
                        DeletedReferenceNumber = taxAgentDetails.TaxAgentReferenceNumber,
                        DeletedUtin = taxAgentDetails.TaxAgentTin,
                        RetainName = mainTaxAgentName,
                        RetainReferenceNumber = request.MainTaxAgentRefNo,
                    };

                    _context.PayerCleanUpRecords.Add(updatePayerCleanUpRecord);

                    // The compare agent is removed only after the log save reports a positive
                    // count. These saves pass `default`, so they ignore `cancellationToken`. If
                    // the log save returns zero, the agent stays, while the deletes and updates
                    // above remain applied.
                    if (await _context.SaveChangeAsync(default) > 0)
                    {
                        _context.TaxAgents.Remove(taxAgentDetails);
                        await _context.SaveChangeAsync(default);

                        response.Succeeded = true;
                        response.Message = "Tax agent merger request completed successfully.";
                        return response;
                    }
                    else
                    {
                        response.Succeeded = false;
                        response.Message = "Tax agent merger details failed to log successfully.";
                    }

                }
                else
                {
                    response.Succeeded = false;
                    response.Message = "Compare TaxAgent Not Found or Previously Merge";
                }

                return response;
            }
            catch (DbUpdateException ex)
            {
                // Returns the exception message as the failure message.
                return new Response<object>()
                {
                    Succeeded = false,
                    Message = ex.Message
                };
            }
        }

        /// <summary>
        /// Counts and sums the merchant's non-reversed assessments for one agent UTIN. Grouping by
        /// `AgentUtin` gives at most one row inside the list.
        /// </summary>
        public async Task<Response<List<AgentTransactionDto>>> GetAssessmentRepositorySummaryDetailsAsync(GetAssessmentRepositorySummaryQuery request, CancellationToken cancellationToken)
        {
            var MainAgentUtin = request.MainAgentUtin;
            Response<List<AgentTransactionDto>> response = new Response<List<AgentTransactionDto>>();

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("AgentUtin", MainAgentUtin);
            parameters.Add("MerchantCode", _appSettings.MerchantCode);

            var result = await _dapper
                        .GetAllAsync<AgentTransactionDto>(
                        "SELECT DISTINCT AgentUtin, COUNT(AgentUtin) AS RecordCount, SUM(TotalAmount) AS TotalAmount " +
                        "FROM dbo.Assessment WHERE AgentUtin = @AgentUtin AND MerchantCode = @MerchantCode AND IsReversed = 0 " +
                        "GROUP BY	AgentUtin ", parameters, CommandType.Text, _appSettings.AssessmentsConnection);

            response.Succeeded = result.Any();
            response.Data = result;
            response.Message = result.Any() ? "Record retrieved" : "No record found!";

            return response;
        }

        /// <summary>
        /// Unlike the summary, this has no merchant filter and also excludes expired assessments.
        /// `TotalAmount` is cast to decimal(18,2), and `ISNULL` turns a null sum into 0.
        /// </summary>
        public async Task<Response<AgentTransactionDto>> GetAssessmentRepositoryDetailsAsync(GetAssessmentRepositoryQuery request, CancellationToken cancellationToken)
        {
            var MainAgentUtin = request.MainAgentUtin;
            Response<AgentTransactionDto> response = new Response<AgentTransactionDto>();

            var querySql = $@" SELECT AgentUtin, COUNT(*) AS RecordCount, ISNULL(SUM(CAST(TotalAmount AS DECIMAL(18, 2))), 0) AS TotalAmount  
                FROM dbo.Assessment WHERE AgentUtin = @AgentUtin AND IsReversed = 0 AND IsExpired=0 GROUP BY AgentUtin";

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("AgentUtin", MainAgentUtin);

            var result = await _dapper.GetAllAsync<AgentTransactionDto>(querySql, parameters, CommandType.Text, _appSettings.AssessmentsConnection);

            response.Succeeded = result.Any();
            // With no matching rows there is no group, so `Data` is null and `Succeeded` is false.
            response.Data = result.FirstOrDefault();
            response.Message = result.Any() ? "Record retrieved" : "No record found!";

            return response;
        }

        /// <summary>
        /// Totals the agent's collections for the current calendar year, matched by either
        /// `PayerUtin` or `PayerID`.
        /// </summary>
        public async Task<Response<AgentTransactionDto>> GetCollectionReportDetailsAsync(GetCollectionReportQuery request, CancellationToken cancellationToken)
        {
            var MainAgentUtin = request.MainAgentUtin;
            // The year comes from the local clock; for example, a payment dated in the previous
            // year is excluded.
            var year = DateTime.Now.Year;
            Response<AgentTransactionDto> response = new Response<AgentTransactionDto>();

            // Rows matched only through `PayerID` can carry other `PayerUtin` values and form
            // separate groups. The method then returns just the first row.
            var querySql = $@"SELECT PayerUtin AS AgentUtin, COUNT(*) AS RecordCount, ISNULL(SUM(CAST(Amount AS DECIMAL(18,2))), 0) AS TotalAmount
            FROM [Collection].[CollectionReport] WHERE (PayerUtin = @AgentUtin OR PayerID = @AgentUtin) 
            AND YEAR(PaymentDate) = @CurrentYear
            GROUP BY PayerUtin";

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("AgentUtin", MainAgentUtin);
            parameters.Add("CurrentYear", year);

            var result = await _dapper.GetAllAsync<AgentTransactionDto>(querySql, parameters, CommandType.Text, _appSettings.IcmaCollectionConnection);

            response.Succeeded = result.Any();
            response.Data = result.FirstOrDefault();
            response.Message = result.Any() ? "Record retrieved" : "No record found!";

            return response;
        }

        /// <summary>
        /// Same shape as the assessment summary, applied to non-reversed collections on the
        /// collection connection, with no date filter.
        /// </summary>
        public async Task<Response<List<AgentTransactionDto>>> GetCollectionSummaryDetailsAsync(GetCollectionSummaryQuery request, CancellationToken cancellationToken)
        {
            var MainAgentUtin = request.MainAgentUtin;
            Response<List<AgentTransactionDto>> response = new Response<List<AgentTransactionDto>>();

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("PayerUtin", MainAgentUtin);
            parameters.Add("MerchantCode", _appSettings.MerchantCode);

            var result = await _dapper
            .GetAllAsync<AgentTransactionDto>(
            "SELECT DISTINCT PayerUtin AS AgentUtin, COUNT(PayerUtin) AS RecordCount, SUM(Amount) AS TotalAmount " +
            "FROM [Collection].[CollectionReport] WHERE PayerUtin = @PayerUtin AND MerchantCode = @MerchantCode AND IsReversed = 0 " +
            "GROUP BY	PayerUtin  ", parameters, CommandType.Text, _appSettings.IcmaCollectionConnection);

            response.Succeeded = result.Any();
            response.Data = result;
            response.Message = result.Any() ? "Record retrieved" : "No record found!";

            return response;
        }

        /// <summary>
        /// Lists individual non-reversed payments. Grouping on every selected column collapses
        /// identical rows, so two payments with the same reference, amount and date appear once.
        /// </summary>
        public async Task<Response<List<CollectionReportDTO>>> GetAgentCollectionDetailsAsync(GetAgentCollectionQuery request, CancellationToken cancellationToken)
        {
            var MainAgentUtin = request.MainAgentUtin;
            Response<List<CollectionReportDTO>> response = new Response<List<CollectionReportDTO>>();

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("PayerUtin", MainAgentUtin);
            parameters.Add("MerchantCode", _appSettings.MerchantCode);

            var result = await _dapper
                        .GetAllAsync<CollectionReportDTO>(
                        "SELECT DISTINCT PayerUtin AS AgentUtin, PaymentRefNumber, Amount, PaymentDate " +
                        "FROM [Collection].[CollectionReport] WHERE PayerUtin = @PayerUtin AND MerchantCode = @MerchantCode AND IsReversed = 0 " +
                        "GROUP BY	PayerUtin, PaymentRefNumber, Amount, PaymentDate  ", parameters, CommandType.Text, _appSettings.IcmaCollectionConnection);

            response.Succeeded = result.Any();
            response.Data = result;
            response.Message = result.Any() ? "Record retrieved" : "No record found!";

            return response;
        }

        /// <summary>
        /// Joins annual returns to the merchant and tax agent tables, so the agent is matched by
        /// UTIN through its reference number. The query returns one row per year with the summed
        /// `TaxPayable`; returns filed in two years give two rows.
        /// </summary>
        public async Task<Response<List<AgentTransactionDto>>> GetAnnualReturnSummaryDetailsAsync(GetAnnualReturnSummaryQuery request, CancellationToken cancellationToken)
        {
            var MainAgentUtin = request.MainAgentUtin;
            Response<List<AgentTransactionDto>> response = new Response<List<AgentTransactionDto>>();

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("TaxAgentUtin", MainAgentUtin);
            parameters.Add("MerchantCode", _appSettings.MerchantCode);

            var result = await _dapper
                        .GetAllAsync<AgentTransactionDto>(
                        "SELECT DISTINCT c.TaxAgentUtin AS AgentUtin, COUNT(c.TaxAgentUtin) AS RecordCount, SUM(a.TaxPayable) AS TotalAmount, a.Year " +
                        "FROM [Paye].[EmployeeAnnualReturns] a INNER JOIN Configuration.Merchant b ON b.MerchantId = a.MerchantId INNER JOIN Registration.TaxAgent c " +
                        "ON c.TaxAgentReferenceNumber = a.TaxAgentReferenceNumber WHERE c.TaxAgentUtin = @TaxAgentUtin AND b.MerchantCode = @MerchantCode " +
                        " GROUP BY c.TaxAgentUtin, a.Year ", parameters, CommandType.Text, _appSettings.TaxSmartSuiteNewConnection);

            // An agent with no returns for this merchant gets an empty list and a failure flag.
            response.Succeeded = result.Any();
            response.Data = result;
            response.Message = result.Any() ? "Record retrieved" : "No record found!";

            return response;
        }
    }
}
