/*
 * Reads taxpayer and tax agent records through SQL Server stored procedures and maps the returned
 * DataSet rows into response DTOs. Each stored-procedure lookup takes only a connection string
 * from the _dapper helper, runs one procedure on its own SqlConnection with no command timeout,
 * and reads columns by name through ObjectToString. In these rows, blank numeric columns become
 * null and a blank DateofBirth becomes the current time. The two fetchInfoUtin lookups send UTINs
 * as a table-valued parameter and read the second result set. The two PDMS searches page through
 * matches and read a total from the first result set, while the identity searches choose a lookup
 * from the shape of the input string and the UTIN-only lookup runs one extra Dapper query per
 * payer for its tax streams.
 */
using Application;
using Application.Dtos;
using static Application.Dtos.InternalPayersDto;
using Application.Exceptions;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using DevExtreme.AspNet.Data;
using Domain.Entities;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
        /// Looks up a batch of UTINs in one procedure call and returns one response per request and
        /// payer pairing, each built by FetchResponse. A request with no matching row still yields
        /// one entry, paired with a null payer. A request matching several rows yields one entry
        /// per row.
        /// </summary>
        public List<RegResponse<FecthPayer>> FetchMultiplePayerInformation(List<Fetchinfo> request)
        {
            List< FecthPayer> _viewTaxPayer = new();
            DataSet ds = new DataSet();
            // Null is used for blank numeric columns; typing it as int? gives the conditional
            // expressions below a nullable int result.
            int? defaultIntValue = default;
            // Each Fetchinfo becomes one row. SQL Server matches table-valued parameter columns by
            // position, so the column order CollectionHelper produces must line up with the table
            // type behind @UtinTable.
            var utinTable = CollectionHelper.ConvertToDataTable(request);

            // The _dapper connection serves only as the source of the connection string; the query
            // itself runs on the separate SqlConnection opened below.
            using (IDbConnection dbConnection = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                using (SqlConnection connection = new SqlConnection(dbConnection.ConnectionString))
                {
                    // Opened explicitly, so Fill uses this open connection and leaves it open
                    // until the using block disposes it.
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand("fetchInfoUtin", connection))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        // Structured marks a table-valued parameter, so the whole DataTable
                        // travels as rows in a single call.
                        cmd.Parameters.Add(new SqlParameter("@UtinTable", SqlDbType.Structured) { Value = utinTable });
                        // @type is fixed to "PA" for both fetchInfoUtin callers in this class.
                        cmd.Parameters.Add(new SqlParameter("@type", SqlDbType.VarChar) { Value = "PA" });
                        // A timeout of zero means the command waits as long as the procedure runs,
                        // instead of failing after the default 30 seconds.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            // Fill adds one DataTable per result set, in order. Only the second
                            // table (index 1) is read below; the first is ignored.
                            da.Fill(ds);
                        }
                    }
                }

                // Checking the table count keeps a reply with a single result set from throwing.
                // In that case _viewTaxPayer stays empty and every request reaches the join paired
                // with a null payer.
                if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                {
                    // Columns are read by name, so a column missing from the procedure's output
                    // throws ArgumentException here. A DateCreated value that does not parse as a
                    // date throws a FormatException, which aborts the whole batch.
                    _viewTaxPayer = ds.Tables[1].AsEnumerable().Select(row => new FecthPayer
                    {
                        // Tax Payer Infomation.
                        TaxPayerReferenceNumber = row["TaxPayerReferenceNumber"].ObjectToString(),
                        PayerUtin = row["PayerUtin"].ObjectToString(),
                        Surname = row["Surname"].ObjectToString(),
                        FirstName = row["FirstName"].ObjectToString(),
                        DateofBirth = !string.IsNullOrWhiteSpace(row["DateofBirth"].ObjectToString()) ? Convert.ToDateTime(row["DateofBirth"].ObjectToString()) : DateTime.Now,
                        OtherName = row["OtherName"].ObjectToString(),
                        PhoneNo = row["PhoneNo1"].ObjectToString(),
                        PhoneNo2 = row["PhoneNo2"].ObjectToString(),
                        Occupation = row["Occupation"].ObjectToString(),
                        Email = row["Email"].ObjectToString(),
                        DateCreated = Convert.ToDateTime(row["DateCreated"].ObjectToString()),
                        Address1 = row["Address1"].ObjectToString(),
                        Address2 = row["Address2"].ObjectToString(),
                        City = row["City"].ObjectToString(),
                        LgaID = !string.IsNullOrWhiteSpace(row["LgaID"].ObjectToString()) ? Convert.ToInt32(row["LgaID"].ObjectToString()) : defaultIntValue,
                        LgaName = row["LgaName"].ObjectToString(),
                        StateName = row["StateName"].ObjectToString(),
                        StateCode = row["StateCode"].ObjectToString(),
                        CountryName = row["CountryName"].ObjectToString(),
                        Capital = row["Capital"].ObjectToString(),
                        ChannelCode = row["ChannelCode"].ObjectToString(),
                        ChannelName = row["ChannelName"].ObjectToString(),
                        GenderId = !string.IsNullOrWhiteSpace(row["GenderId"].ObjectToString()) ? Convert.ToInt32(row["GenderId"].ObjectToString()) : defaultIntValue,
                        GenderType = row["GenderType"].ObjectToString(),
                        MaritalStatusType = row["MaritalStatusType"].ObjectToString(),
                        MaritalStatusId = !string.IsNullOrWhiteSpace(row["MaritalStatusId"].ObjectToString()) ? Convert.ToInt32(row["MaritalStatusId"].ObjectToString()) : defaultIntValue,
                        CourtesyTitle = row["CourtesyTitle"].ObjectToString(),
                        StateID = !string.IsNullOrWhiteSpace(row["StateID"].ObjectToString()) ? Convert.ToInt32(row["StateID"].ObjectToString()) : defaultIntValue,
                        MerchantCode = row["MerchantCode"].ObjectToString(),
                        CountryCode = row["CountryCode"].ObjectToString(),
                        TaxAgentReferenceNumber = row["TaxAgentReferenceNumber"].ObjectToString(),
                        RevenueOfficeID = !string.IsNullOrWhiteSpace(row["RevenueOfficeID"].ObjectToString()) ? Convert.ToInt32(row["RevenueOfficeID"].ObjectToString()) : defaultIntValue,
                        RevenueOfficeName = row["RevenueOfficeName"].ObjectToString(),
                        StatusCode = row["StatusCode"].ObjectToString(),
                        StatusMessage = row["StatusMessage"].ObjectToString(),
                    }
                 ).ToList();
                }
                // Left join on merchant code ignoring case, with the UTIN compared exactly:
                // request ("ABC", "U1") matches row ("abc", "U1") but not ("abc", "u1"). With
                // requests A and B and two rows for A, the output is A+row1, A+row2, B+null, in
                // request order. Merchant codes on both sides must be non-null because each one is
                // lowercased.
                return request.GroupJoin(
                   _viewTaxPayer,
                   req => new { MerchantCode = req.MerchantCode.ToLowerInvariant(), PayerUtin = req.UTIN },
                   payer => new { MerchantCode = payer.MerchantCode.ToLowerInvariant(), PayerUtin = payer.PayerUtin },
                   (req, payerGroup) => new { req, payerGroup }
               )
               .SelectMany(
                   x => x.payerGroup.DefaultIfEmpty(),
                   (x, payer) => FetchResponse(x.req, payer)
               ).ToList();
            }
        }

        /// <summary>
        /// Single-UTIN form of the batch lookup. It calls the same procedure and reads the same
        /// result set, but wraps each row with the request's own UTIN and merchant code instead of
        /// joining through FetchResponse.
        /// </summary>
        public List<RegResponse<RegistrationPullResponse>> FetchPayerInformation(Fetchinfo request)
        {
            List<RegResponse<RegistrationPullResponse>> result = new List<RegResponse<RegistrationPullResponse>>();
            List<RegistrationPullResponse> _viewTaxPayer = new List<RegistrationPullResponse>();
            int? defaultIntValue = default;
            DataSet ds = new DataSet();
            RegistrationPullResponse response = new RegistrationPullResponse();
            // The single request object becomes a one-row table for the same table-valued
            // parameter.
            DataTable utinTable = CollectionHelper.ConvertObjectToDataTable(request);

            using (IDbConnection dbConnection = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                using (SqlConnection connection = new SqlConnection(dbConnection.ConnectionString))
                {
                    // Opened explicitly; the connection stays open through Fill and is closed
                    // before the rows are mapped.
                    connection.Open();
                    SqlCommand cmd = new SqlCommand("fetchInfoUtin", connection)
                    {
                        CommandType = System.Data.CommandType.StoredProcedure
                    };
                    cmd.Parameters.Add(new SqlParameter("@UtinTable", SqlDbType.Structured)).Value = utinTable;
                    cmd.Parameters.Add(new SqlParameter("@type", SqlDbType.VarChar)).Value = "PA";
                    cmd.CommandTimeout = 0;
                    ds.Clear();
                    // Reads every result set into ds. Payer rows are expected in Tables[1], and
                    // Tables[0] is not used.
                    new SqlDataAdapter(cmd).Fill(ds);

                    connection.Close();
                }
                // Tables[1] is indexed directly, so this method expects the procedure to return at
                // least two result sets.
                if (ds.Tables[1] != null)
                {
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[1].Rows)
                        {
                            // Same column mapping as the batch lookup, plus FenrotorTin from the FENROTORTin
                            // column. Numeric columns that are blank map to null, and DateCreated
                            // must always parse.
                            response = new RegistrationPullResponse
                            {
                                // Tax Payer Infomation
                                TaxPayerReferenceNumber = dr["TaxPayerReferenceNumber"].ObjectToString(),
                                PayerUtin = dr["PayerUtin"].ObjectToString(),
                                FenrotorTin = dr["FENROTORTin"].ObjectToString(),
                                Surname = dr["Surname"].ObjectToString(),
                                FirstName = dr["FirstName"].ObjectToString(),
                                DateofBirth = !string.IsNullOrWhiteSpace(dr["DateofBirth"].ObjectToString()) ? Convert.ToDateTime(dr["DateofBirth"].ObjectToString()) : DateTime.Now,
                                OtherName = dr["OtherName"].ObjectToString(),
                                PhoneNo = dr["PhoneNo1"].ObjectToString(),
                                PhoneNo2 = dr["PhoneNo2"].ObjectToString(),
                                Occupation = dr["Occupation"].ObjectToString(),
                                Email = dr["Email"].ObjectToString(),
                                DateCreated = Convert.ToDateTime(dr["DateCreated"].ObjectToString()),
                                Address1 = dr["Address1"].ObjectToString(),
                                Address2 = dr["Address2"].ObjectToString(),
                                City = dr["City"].ObjectToString(),
                                LgaID = !string.IsNullOrWhiteSpace(dr["LgaID"].ObjectToString()) ? Convert.ToInt32(dr["LgaID"].ObjectToString()) : defaultIntValue,
                                LgaName = dr["LgaName"].ObjectToString(),
                                StateName = dr["StateName"].ObjectToString(),
                                StateCode = dr["StateCode"].ObjectToString(),
                                CountryName = dr["CountryName"].ObjectToString(),
                                Capital = dr["Capital"].ObjectToString(),
                                ChannelCode = dr["ChannelCode"].ObjectToString(),
                                ChannelName = dr["ChannelName"].ObjectToString(),
                                GenderId = !string.IsNullOrWhiteSpace(dr["GenderId"].ObjectToString()) ? Convert.ToInt32(dr["GenderId"].ObjectToString()) : defaultIntValue,
                                GenderType = dr["GenderType"].ObjectToString(),
                                MaritalStatusType = dr["MaritalStatusType"].ObjectToString(),
                                MaritalStatusId = !string.IsNullOrWhiteSpace(dr["MaritalStatusId"].ObjectToString()) ? Convert.ToInt32(dr["MaritalStatusId"].ObjectToString()) : defaultIntValue,
                                CourtesyTitle = dr["CourtesyTitle"].ObjectToString(),
                                StateID = !string.IsNullOrWhiteSpace(dr["StateID"].ObjectToString()) ? Convert.ToInt32(dr["StateID"].ObjectToString()) : defaultIntValue,
                                MerchantCode = dr["MerchantCode"].ObjectToString(),
                                CountryCode = dr["CountryCode"].ObjectToString(),
                                TaxAgentReferenceNumber = dr["TaxAgentReferenceNumber"].ObjectToString(),
                                RevenueOfficeId = !string.IsNullOrWhiteSpace(dr["RevenueOfficeID"].ToString()) ? Convert.ToInt32(dr["RevenueOfficeID"].ObjectToString()) : defaultIntValue,
                                RevenueOfficeName = dr["RevenueOfficeName"].ObjectToString(),
                                StatusCode = dr["StatusCode"].ObjectToString(),
                                StatusMessage = dr["StatusMessage"].ObjectToString()
                            };
                            // Rows are added in the order the procedure returns them, and that
                            // order carries over to the result list.
                            _viewTaxPayer.Add(response);
                        }

                    }
                }

                // The list has one entry per returned row, each carrying its own row, status and
                // the request's UTIN and merchant code. A null status on a row becomes "-1" /
                // "Record Not Found". With no rows the result is an empty list, not a not-found
                // entry.
                if (_viewTaxPayer.Count != 0)
                {
                    result = _viewTaxPayer.Select(a => new RegResponse<RegistrationPullResponse>
                    {
                        UTIN = request.UTIN,
                        MerchantCode = request.MerchantCode,
                        StatusCode = a.StatusCode != null ? a.StatusCode : "-1",
                        StatusMessage = a.StatusMessage != null ? a.StatusMessage : "Record Not Found",
                        ResponseObject = a
                    }).ToList();
                }
                return result;
            }

        }

        /// <summary>
        /// Pages through tax agents for one merchant with the SearchTaxAgentDB procedure, applying
        /// optional filters from the request's search list, and returns the page together with the
        /// total match count. The method contains no await, so it runs synchronously and hands back
        /// an already completed task.
        /// </summary>
        public async Task<Response<TaxAgentResponse>> GetAllTaxAgentForPDMSAsync(GetAllTaxAgentForPDMSQuery request, CancellationToken cancellationToken)
        {
            List<TaxAgentList> taxAgents = new();

            using (IDbConnection dbConnection = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                DataSet ds = new DataSet();
                using (SqlConnection connection = new SqlConnection(dbConnection.ConnectionString))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand("SearchTaxAgentDB", connection) { CommandType = System.Data.CommandType.StoredProcedure };
                    // The parameters are declared here without values; each value is set further
                    // down by name.
                    cmd.Parameters.Add(new SqlParameter("@MerchantCode", SqlDbType.NVarChar));
                    cmd.Parameters.Add(new SqlParameter("@StartRowIndex", SqlDbType.Int));
                    cmd.Parameters.Add(new SqlParameter("@RecordCount", SqlDbType.Int));
                    cmd.Parameters.Add(new SqlParameter("@TaxAgent", SqlDbType.VarChar, 100));
                    cmd.Parameters.Add(new SqlParameter("@TIN", SqlDbType.VarChar, 30));
                    cmd.Parameters.Add(new SqlParameter("@TARN", SqlDbType.VarChar, 30));
                    cmd.Parameters.Add(new SqlParameter("@State", SqlDbType.VarChar, 30));
                    cmd.Parameters.Add(new SqlParameter("@LocalGovt", SqlDbType.VarChar, 30));
                    cmd.Parameters.Add(new SqlParameter("@Status", SqlDbType.VarChar, 15));
                    // Sorting always uses the TaxAgent column; only the direction changes from
                    // call to call.
                    cmd.Parameters.Add("@FieldName", SqlDbType.VarChar, 100).Value = "TaxAgent";
                    // When the client sorts by TaxAgent, the direction is forced to "asc". For any
                    // other field, the request's ascending value is passed through unchanged as
                    // the direction text.
                    cmd.Parameters.Add("@Order", SqlDbType.VarChar, 10).Value = request.requestModel.field == "TaxAgent" ? "asc" : request.requestModel.ascending;

                    // The case here differs from the declared @MerchantCode.
                    // SqlParameterCollection falls back to a case-insensitive name match, so this
                    // still sets that parameter.
                    cmd.Parameters["@Merchantcode"].Value = request.MerchantCode;
                    // skip and take are handed to the procedure as its start row index and its row
                    // count for the page.
                    cmd.Parameters["@StartRowIndex"].Value = request.requestModel.skip;
                    cmd.Parameters["@RecordCount"].Value = request.requestModel.take;
                    // Each filter takes the first search entry whose SearchField matches exactly,
                    // case included; later entries with the same field are ignored. A field with
                    // no entry (or no search list) gets a null value, so the procedure's default
                    // applies. The names differ from the parameters: "StateID" feeds @State,
                    // "LgaId" feeds @LocalGovt, "IsActive" feeds @Status.
                    cmd.Parameters["@TaxAgent"].Value = request.requestModel.search?.Where(a => a.SearchField == "TaxAgent").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@TIN"].Value = request.requestModel.search?.Where(a => a.SearchField == "TIN").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@TARN"].Value = request.requestModel.search?.Where(a => a.SearchField == "TARN").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@State"].Value = request.requestModel.search?.Where(a => a.SearchField == "StateID").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@LocalGovt"].Value = request.requestModel.search?.Where(a => a.SearchField == "LgaId").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@Status"].Value = request.requestModel.search?.Where(a => a.SearchField == "IsActive").FirstOrDefault()?.SearchParameter;
                    cmd.CommandTimeout = 0;
                    // Fill with this SelectCommand loads every result set into ds, named Table and
                    // Table1.
                    new SqlDataAdapter { SelectCommand = cmd }.Fill(ds);

                    connection.Close();
                }

                // Table 0 holds the total count and table 1 holds the page rows; both are indexed
                // directly, so two result sets are required. An empty page returns default fields
                // without reading the count, so a skip past the last row reports no total.
                if (ds.Tables[1].Rows.Count > 0)
                {
                    // Every column is kept as text, including StateID, LgaId and IsActive.
                    taxAgents = ds.Tables[1].AsEnumerable().Select(row => new TaxAgentList
                    {
                        TaxAgent = row["TaxAgent"].ObjectToString(),
                        TIN = row["TIN"].ObjectToString(),
                        TARN = row["TARN"].ObjectToString(),
                        StateID = row["StateID"].ObjectToString(),
                        LgaId = row["LgaId"].ObjectToString(),
                        IsActive = row["IsActive"].ObjectToString()
                    }
                 ).ToList();

                    // The total comes from the first cell of table 0, not from the number of page
                    // rows, so it can exceed the list length; for example, 10 rows may be listed
                    // with a total of 45.
                    int totalCount = Convert.ToInt32(ds.Tables[0].Rows[0][0]);

                    // ToList<TaxAgentResult> builds a new list typed by the result type, upcasting
                    // each TaxAgentList through IEnumerable covariance. This requires TaxAgentList
                    // to be a reference type convertible to TaxAgentResult.
                    TaxAgentResponse taxAgentResponse = new TaxAgentResponse()
                    {
                        result = taxAgents.ToList<TaxAgentResult>(),
                        TotalCount = totalCount
                    };

                    return new Response<TaxAgentResponse>(taxAgentResponse);
                }
                else
                {
                    // With no rows, the response object keeps all its default values, including
                    // TotalCount.
                    TaxAgentResponse taxAgentResponse = new TaxAgentResponse();
                    return new Response<TaxAgentResponse>(taxAgentResponse);
                }
            }
        }

        /// <summary>
        /// Same paged search as the tax agent lookup, run against SearchTaxpayerDB with filters for
        /// surname, first name, TIN, state, LGA and status. It also completes synchronously, since
        /// nothing is awaited.
        /// </summary>
        public async Task<Response<TaxPayerResponse>> GetAllTaxPayerForPDMSAsync(GetAllTaxPayerForPDMSQuery request, CancellationToken cancellationToken)
        {
            List<TaxPayerList> _viewTaxPayer = new();
            using (IDbConnection dbConnection = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                DataSet ds = new DataSet();
                using (SqlConnection connection = new SqlConnection(dbConnection.ConnectionString))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand("SearchTaxpayerDB", connection) { CommandType = System.Data.CommandType.StoredProcedure };
                    cmd.Parameters.Add(new SqlParameter("@MerchantCode", SqlDbType.NVarChar));
                    cmd.Parameters.Add(new SqlParameter("@StartRowIndex", SqlDbType.Int));
                    cmd.Parameters.Add(new SqlParameter("@RecordCount", SqlDbType.Int));
                    cmd.Parameters.Add(new SqlParameter("@Surname", SqlDbType.VarChar, 100));
                    cmd.Parameters.Add(new SqlParameter("@FirstName", SqlDbType.VarChar, 100));
                    cmd.Parameters.Add(new SqlParameter("@TIN", SqlDbType.VarChar, 30));
                    cmd.Parameters.Add(new SqlParameter("@State", SqlDbType.VarChar, 30));
                    cmd.Parameters.Add(new SqlParameter("@LocalGovt", SqlDbType.NVarChar, 30));
                    cmd.Parameters.Add(new SqlParameter("@Status", SqlDbType.VarChar, 15));
                    // Rows are always ordered by Surname, yet the direction is forced to "asc"
                    // only when the client sorts by TaxpayerName. Any other field passes the
                    // request's ascending value through.
                    cmd.Parameters.Add("@FieldName", SqlDbType.VarChar, 100).Value = "Surname";
                    cmd.Parameters.Add("@Order", SqlDbType.VarChar, 10).Value = request.requestModel.field == "TaxpayerName" ? "asc" : request.requestModel.ascending;

                    // Resolved through the same case-insensitive name match as in the tax agent
                    // search.
                    cmd.Parameters["@Merchantcode"].Value = request.MerchantCode;
                    cmd.Parameters["@StartRowIndex"].Value = request.requestModel.skip;
                    cmd.Parameters["@RecordCount"].Value = request.requestModel.take;
                    // Each filter takes the first search entry whose SearchField matches exactly,
                    // or null when none does. "PayerUTIN" feeds @TIN, "StateID" feeds @State,
                    // "LgaId" feeds @LocalGovt and "IsActive" feeds @Status.
                    cmd.Parameters["@Surname"].Value = request.requestModel.search?.Where(a => a.SearchField == "Surname").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@FirstName"].Value = request.requestModel.search?.Where(a => a.SearchField == "FirstName").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@TIN"].Value = request.requestModel.search?.Where(a => a.SearchField == "PayerUTIN").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@State"].Value = request.requestModel.search?.Where(a => a.SearchField == "StateID").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@LocalGovt"].Value = request.requestModel.search?.Where(a => a.SearchField == "LgaId").FirstOrDefault()?.SearchParameter;
                    cmd.Parameters["@Status"].Value = request.requestModel.search?.Where(a => a.SearchField == "IsActive").FirstOrDefault()?.SearchParameter;
                    cmd.CommandTimeout = 0;
                    new SqlDataAdapter { SelectCommand = cmd }.Fill(ds);

                    connection.Close();
                }

                // Same layout as the agent search: the count is in table 0 and the page rows are
                // in table 1.
                if (ds.Tables[1].Rows.Count > 0)
                {
                    // TaxpayerName is read from its own column, not built from Surname and
                    // FirstName.
                    _viewTaxPayer = ds.Tables[1].AsEnumerable().Select(row => new TaxPayerList
                    {
                        Surname = row["Surname"].ObjectToString(),
                        FirstName = row["FirstName"].ObjectToString(),
                        TaxpayerName = row["TaxpayerName"].ObjectToString(),
                        PayerUTIN = row["PayerUTIN"].ObjectToString(),
                        StateID = row["StateID"].ObjectToString(),
                        LgaId = row["LgaId"].ObjectToString(),
                        IsActive = row["IsActive"].ObjectToString()
                    }
                 ).ToList();

                    int totalCount = Convert.ToInt32(ds.Tables[0].Rows[0][0]);

                    // The property here is results, where the agent response uses result; it
                    // receives the page upcast to TaxPayerResult.
                    TaxPayerResponse viewTaxPayer = new TaxPayerResponse()
                    {
                        results = _viewTaxPayer.ToList<TaxPayerResult>(),
                        TotalCount = totalCount
                    };

                    return new Response<TaxPayerResponse>(viewTaxPayer);
                }
                else
                {
                    // With no rows, the response keeps its defaults, including TotalCount.
                    TaxPayerResponse viewTaxPayer = new TaxPayerResponse();
                    return new Response<TaxPayerResponse>(viewTaxPayer);
                }
            }
        }

        /// <summary>
        /// Finds payers from a free-form identity string, choosing the lookup by the string's
        /// shape. The matches are wrapped in a RetrievePayerInformationResponse with a found or
        /// not-found message, and Data is never left null.
        /// </summary>
        public async Task<Response<RetrievePayerInformationResponse>> RetrievePayerInformationAsync(RetrievePayerInformationQuery request, CancellationToken cancellationToken)
        {
            Response<RetrievePayerInformationResponse> data = new();
            RetrievePayerInformationResponse viewTaxPayer = new();
            List<PayerInfoDto> _viewTaxPayer = new();
            // The value is trimmed once here, so the later Trim calls see an already trimmed
            // string. A null PayerIdentity throws a NullReferenceException at this point.
            string parameter = request.PayerIdentity.Trim();

            // The order of checks decides the route. An all-digit string such as "12345" takes the
            // digit lookup before any email test, only non-numeric input reaches IsValidEmail, and
            // anything that is neither goes to the name lookup.
            if (StringExtensions.AreDigitsOnly(parameter.Trim()))
            {
                _viewTaxPayer = await ReturnPayerDetailsByDigitsOnlyAsync(parameter, cancellationToken);
            }
            else if (StringExtensions.IsValidEmail(parameter.Trim()))
            {
                // Input that passes the email check but contains a comma or a pipe is refused
                // before any query runs, with Succeeded false and the empty response object as
                // Data.
                if (parameter.Contains(",") || parameter.Contains("|"))
                {
                    data.Succeeded = false;
                    data.Message = "Email Address contains invalid characters.";
                    data.Data = viewTaxPayer;
                    return data;
                }

                _viewTaxPayer = await ReturnPayerDetailsByEmailOnlyAsync(parameter, cancellationToken);
            }
            else
            {
                _viewTaxPayer = await ReturnPayerDetailsBySingleNameOnlyAsync(parameter, cancellationToken);
            }


            // At least one payer counts as found. When the list is empty, Data is the empty
            // response object created at the top of the method.
            if (_viewTaxPayer.Any())
            {
                viewTaxPayer = new RetrievePayerInformationResponse()
                {
                    payerCollectionDetails = _viewTaxPayer
                };
                data.Succeeded = true;
                data.Message = "Record found";
                data.Data = viewTaxPayer;
                return data;
            }
            else
            {
                data.Succeeded = false;
                data.Message = "Record not found";
                data.Data = viewTaxPayer;
                return data;
            }
        }

        /// <summary>
        /// Uses the same identity routing as RetrievePayerInformationAsync but returns the payer
        /// list itself. On a rejected email or when nothing matches, Data is an empty list, not
        /// null.
        /// </summary>
        public async Task<Response<List<PayerInfoDto>>> RetrievePayerInformationListAsync(RetrievePayerInformationListQuery request, CancellationToken cancellationToken)
        {
            Response<List<PayerInfoDto>> data = new();
            List<PayerInfoDto> viewTaxPayer = new();
            List<PayerInfoDto> _viewTaxPayer = new();
            // Trimmed once; a null PayerIdentity throws here, before any lookup runs.
            string parameter = request.PayerIdentity.Trim();

            // Digits are tested first, then email shape, with the name lookup as the fallback, the
            // same order as the single-response method.
            if (StringExtensions.AreDigitsOnly(parameter.Trim()))
            {
                _viewTaxPayer = await ReturnPayerDetailsByDigitsOnlyAsync(parameter, cancellationToken);
            }
            else if (StringExtensions.IsValidEmail(parameter.Trim()))
            {
                // A comma or pipe in an email-shaped value ends the call before any query,
                // returning the empty list.
                if (parameter.Contains(",") || parameter.Contains("|"))
                {
                    data.Succeeded = false;
                    data.Message = "Email Address contains invalid characters.";
                    data.Data = viewTaxPayer;
                    return data;
                }

                _viewTaxPayer = await ReturnPayerDetailsByEmailOnlyAsync(parameter, cancellationToken);
            }
            else
            {
                _viewTaxPayer = await ReturnPayerDetailsBySingleNameOnlyAsync(parameter, cancellationToken);
            }


            // The lookup's own list is returned when it has entries; otherwise Data is the
            // separate empty list.
            if (_viewTaxPayer.Any())
            {
                data.Succeeded = true;
                data.Message = "Record found";
                data.Data = _viewTaxPayer;
                return data;
            }
            else
            {
                data.Succeeded = false;
                data.Message = "Record not found";
                data.Data = viewTaxPayer;
                return data;
            }
        }

        /// <summary>
        /// Looks up payers by trimmed UTIN with the ReturnPayerDetailsByUtinOnly procedure and
        /// attaches each payer's tax streams. Unlike the fetchInfoUtin lookups, payer rows are read
        /// from the first result set, and no status fields are mapped.
        /// </summary>
        public async Task<List<RegistrationInfoObjectResponse>> ReturnPayerDetailsByUtinOnlyAsync(FetchPayerInput request, CancellationToken cancellationToken)
        {
            List<RegistrationInfoObjectResponse> _viewTaxPayer = new();
            RegistrationInfoObjectResponse response = new();
            // A null Utin throws here, before any connection is opened.
            string parameter = request.Utin.Trim();

            using (IDbConnection dbConnection = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                DataSet ds = new DataSet();
                int? defaultIntValue = default;

                using (SqlConnection connection = new SqlConnection(dbConnection.ConnectionString))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand("ReturnPayerDetailsByUtinOnly", connection) { CommandType = System.Data.CommandType.StoredProcedure };
                    cmd.Parameters.Add(new SqlParameter("@PayerIdentity", SqlDbType.NVarChar));
                    cmd.Parameters.Add(new SqlParameter("@TotalRow", SqlDbType.Int));
                    cmd.Parameters.Add(new SqlParameter("@StartRowIndex", SqlDbType.Int));

                    cmd.Parameters["@PayerIdentity"].Value = parameter;
                    // The method exposes no paging: every call sends start index 0 and a row count
                    // of 30.
                    cmd.Parameters["@TotalRow"].Value = 30;
                    cmd.Parameters["@StartRowIndex"].Value = 0;

                    cmd.CommandTimeout = 0;
                    new SqlDataAdapter { SelectCommand = cmd }.Fill(ds);

                    connection.Close();
                }

                // Both branches return the same list, which is empty when there are no rows.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // TaxPayerStreams runs a separate query on its own connection for every
                        // row, so n payer rows add n more database round trips after the procedure
                        // call. A DateCreated value that does not parse throws and aborts the
                        // whole lookup.
                        response = new RegistrationInfoObjectResponse
                        {
                            TaxPayerReferenceNumber = row["TaxPayerReferenceNumber"].ObjectToString(),
                            PayerUtin = row["PayerUtin"].ObjectToString(),
                            Surname = row["Surname"].ObjectToString(),
                            FirstName = row["FirstName"].ObjectToString(),
                            DateofBirth = !string.IsNullOrWhiteSpace(row["DateofBirth"].ObjectToString()) ? Convert.ToDateTime(row["DateofBirth"].ObjectToString()) : DateTime.Now,
                            OtherName = row["OtherName"].ObjectToString(),
                            PhoneNo = row["PhoneNo1"].ObjectToString(),
                            PhoneNo2 = row["PhoneNo2"].ObjectToString(),
                            Occupation = row["Occupation"].ObjectToString(),
                            Email = row["Email"].ObjectToString(),
                            DateCreated = Convert.ToDateTime(row["DateCreated"].ObjectToString()),
                            Address1 = row["Address1"].ObjectToString(),
                            Address2 = row["Address2"].ObjectToString(),
                            City = row["City"].ObjectToString(),
                            LgaID = !string.IsNullOrWhiteSpace(row["LgaID"].ObjectToString()) ? Convert.ToInt32(row["LgaID"].ObjectToString()) : defaultIntValue,
                            LgaName = row["LgaName"].ObjectToString(),
                            StateName = row["StateName"].ObjectToString(),
                            StateCode = row["StateCode"].ObjectToString(),
                            CountryName = row["CountryName"].ObjectToString(),
                            Capital = row["Capital"].ObjectToString(),
                            ChannelCode = row["ChannelCode"].ObjectToString(),
                            ChannelName = row["ChannelName"].ObjectToString(),
                            GenderId = !string.IsNullOrWhiteSpace(row["GenderId"].ObjectToString()) ? Convert.ToInt32(row["GenderId"].ObjectToString()) : defaultIntValue,
                            GenderType = row["GenderType"].ObjectToString(),
                            MaritalStatusType = row["MaritalStatusType"].ObjectToString(),
                            MaritalStatusId = !string.IsNullOrWhiteSpace(row["MaritalStatusId"].ObjectToString()) ? Convert.ToInt32(row["MaritalStatusId"].ObjectToString()) : defaultIntValue,
                            CourtesyTitle = row["CourtesyTitle"].ObjectToString(),
                            StateID = !string.IsNullOrWhiteSpace(row["StateID"].ObjectToString()) ? Convert.ToInt32(row["StateID"].ObjectToString()) : defaultIntValue,
                            MerchantCode = row["MerchantCode"].ObjectToString(),
                            CountryCode = row["CountryCode"].ObjectToString(),
                            TaxAgentReferenceNumber = row["TaxAgentReferenceNumber"].ObjectToString(),
                            RevenueOfficeID = !string.IsNullOrWhiteSpace(row["RevenueOfficeID"].ToString()) ? Convert.ToInt32(row["RevenueOfficeID"].ObjectToString()) : defaultIntValue,
                            RevenueOfficeName = row["RevenueOfficeName"].ObjectToString(),
                            TaxPayerStreams = TaxPayerStreamsByPayerUtin(row["PayerUtin"].ObjectToString())
                        };
                        // Rows keep the procedure's order, and each one already carries its
                        // streams when it is added.
                        _viewTaxPayer.Add(response);
                    }
                    return _viewTaxPayer;
                }
                else
                {
                    return _viewTaxPayer;
                }
            }

        }

        /// <summary>
        /// The payer's tax streams: every row of the tax payer streams view for the UTIN, as
        /// Dapper rows.
        /// </summary>
        private IEnumerable<object> TaxPayerStreamsByPayerUtin(string payerUtin)
        {
            // Dapper opens this connection itself for the query when it is closed, so no explicit
            // Open is needed.
            using (IDbConnection dbConnection = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                // ToList materialises the rows before the using block disposes the connection.
                // Each element is a Dapper dynamic row whose members follow the view's columns, so
                // callers get no fixed shape.
                return Dapper.SqlMapper.Query(dbConnection, "SELECT * FROM [dbo].[vwTaxPayerStreams] WHERE PayerUtin = @PayerUtin", new { PayerUtin = payerUtin }).ToList();
            }
        }
    }
}
