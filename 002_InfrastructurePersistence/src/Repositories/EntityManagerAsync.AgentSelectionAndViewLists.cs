/*
 * Three async reads of tax agent data through the injected Dapper wrapper on the default
 * connection. The first method sends the request to a stored procedure as a table-valued parameter
 * and skips the procedure's first result set. It then cleans placeholder values in the agent rows
 * and wraps each row in a response marked as succeeded. The other two methods query tax agent
 * views by merchant code, and one can also filter by revenue office. Each returns a Response whose
 * flag and message show whether any rows came back, and the list is set in both cases.
 */
using Application;
using static Application.Dtos.InternalPayersDto;
using Application.Interfaces;
using Dapper;
using Infrastructure.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Returns one response per agent row from the procedure, in the procedure's row order, or
        /// an empty list if the second result set has no rows.
        /// </summary>
        public async Task<List<RegResponse<RegistrationPullResponseAgent>>> GetPayerDetailsBySelectionIdsAsync(
            Fetchinfo request)
        {
            var queryObj = new List<RegResponse<RegistrationPullResponseAgent>>();
            DateTime? regDate = null;
            // A null int? formats as an empty string, so missing or "null" classification and
            // taxpayer type values become "" rather than null.
            int? defaultIntValue = null;
            // The connection is disposed when this block exits, which includes the return from
            // inside it.
            using (var conn = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                var pm = new DynamicParameters();
                // CollectionHelper turns the request object into a DataTable, and the procedure
                // receives it as its table-valued @UtinTable argument.
                var UtinTable = CollectionHelper.ConvertObjectToDataTable(request);
                pm.Add("@UtinTable", UtinTable.AsTableValuedParameter());
                pm.Add("type", "AG", DbType.String);
                var query = "[dbo].[fetchInfoUtin]";
                // QueryMultipleAsync returns a reader over several result sets, and they can only
                // be read in order on this open connection.
                var gridReader = await conn.QueryMultipleAsync(query, pm, commandType: CommandType.StoredProcedure);

                // The first result set is read and discarded so that the reader can move on to the
                // agent rows. ReadSingleOrDefault expects at most one row here.
                await gridReader.ReadSingleOrDefaultAsync<PayerReturnMessage>();

                var source = await gridReader.ReadAsync<RegistrationPullResponseAgent>();
                if (source != null)
                {
                    // The rows are materialised once so that results and selectResult have the
                    // same order, which the Zip below relies on to pair each raw row with its
                    // cleaned copy.
                    var results = source.ToList();
                    // Blank values and the literal text "null" are treated as missing. For
                    // example, a BranchCode of "null" becomes "000", a TinNumber of null becomes
                    // "", and a TaxOfficeCode of "" becomes null. A SubTownshipId or
                    // RevenueOfficeID of 0 becomes null.
                    var selectResult = results.Select(a => new RegistrationPullResponseAgent
                    {
                        ClassificationId = (string.IsNullOrEmpty(a.ClassificationId) || a.ClassificationId == "null") ? defaultIntValue.ToString()! : a.ClassificationId,
                        TaxpayerType = (string.IsNullOrEmpty(a.TaxpayerType) || a.TaxpayerType == "null") ? defaultIntValue.ToString()! : a.TaxpayerType,
                        TinNumber = (string.IsNullOrEmpty(a.TinNumber) || a.TinNumber =="null")? string.Empty : a.TinNumber,
                        BranchCode = (string.IsNullOrEmpty(a.BranchCode) || a.BranchCode == "null") ? "000" : a.BranchCode,
                        TaxOfficeCode = string.IsNullOrEmpty(a.TaxOfficeCode) || a.TaxOfficeCode == "null" ? null :a.TaxOfficeCode,
                        ResidentTownshipCode = string.IsNullOrEmpty(a.ResidentTownshipCode) || a.ResidentTownshipCode == "null" ?null: a.ResidentTownshipCode,
                        SubTownshipId = a.SubTownshipId == 0 ? null : a.SubTownshipId,
                        RevenueOfficeID = a.RevenueOfficeID == 0 ? null : a.RevenueOfficeID,
                    }).ToList();

                    // selectResult always has the same count as results, so this check only skips
                    // the mapping when the procedure returned no agent rows.
                    if (selectResult.Count != 0)
                    {
                        // Each row from the procedure becomes one response marked as succeeded,
                        // carrying the code and office values normalised above. The bank account
                        // and bank name fields are filled from the row's employee bank columns.
                        queryObj = results
                            .Zip(selectResult, (a, n) => new RegResponse<RegistrationPullResponseAgent>
                            {
                                Data = new RegistrationPullResponseAgent
                                {
                                    ClassificationId = n.ClassificationId,
                                    TaxpayerType = n.TaxpayerType,
                                    TinNumber = n.TinNumber,
                                    BranchCode = n.BranchCode,
                                    BirthRegistrationCardNumber = a.BirthRegistrationCardNumber,
                                    BusinessEndDate = a.BusinessEndDate,
                                    BusinessStartDate = a.BusinessStartDate,                                  
                                    EmployeeBirthdate = a.EmployeeBirthdate,
                                    EmployeeECIStatus = a.EmployeeECIStatus,
                                    EmployeeEmailAddress = a.EmployeeEmailAddress,
                                    EmployeeFatherName_MM = a.EmployeeFatherName_MM,
                                    EmployeeName_MM = a.EmployeeName_MM,
                                    EmployeeNationalRegistrationCardNumber = a.EmployeeNationalRegistrationCardNumber,
                                    EmployeeNormalizedName_EN = a.EmployeeNormalizedName_EN,
                                    EmployeePosition = a.EmployeePosition,
                                    EmployeePhNumber = a.EmployeePhNumber,

                                    EmployerEmailAddress = a.EmployerEmailAddress,
                                    EmployerName_MM = a.EmployerName_MM,
                                    EmployerName_EN = a.EmployerName_EN,
                                    EmployerOfficeContactPhone = a.EmployerOfficeContactPhone,
                                    EmployerContactPerson = a.EmployerContactPerson,                                                                     
                                    NormalizedEmployerName_EN = a.NormalizedEmployerName_EN,
                                    NormalizedOwnerName_EN = a.NormalizedOwnerName_EN,                                                                                                            
                                    OwnerEmailAddress = a.OwnerEmailAddress,
                                    OwnerName_MM = a.OwnerName_MM,
                                    OwnerName_EN = a.OwnerName_EN,
                                    OwnerOfficeContactPerson = a.OwnerOfficeContactPerson,
                                    OwnerOfficeContactPhoneNumber = a.OwnerOfficeContactPhoneNumber,
                                    OwnerPhoneNumber = a.OwnerPhoneNumber,
                                    OwnerResidentPhoneNumber = a.OwnerResidentPhoneNumber,
                                    ParentTinNumber = a.ParentTinNumber,
                                    ParentTaxpayerType = a.ParentTaxpayerType,                                    
                                    PositionId = a.PositionId,
                                    ReferenceNumber = a.UniqueTransId,
                                    ResidentTownshipCode = n.ResidentTownshipCode,
                                    SubTownshipId = n.SubTownshipId,
                                    TaxOfficeCode = n.TaxOfficeCode,
                                    TaxpayerName_EN = a.TaxpayerName_EN,
                                    TaxpayerName_MM = a.TaxpayerName_MM,
                                    TaxpayerRevenueOfficeId = a.TaxpayerRevenueOfficeId,
                                    HeadOfficeRevenueOfficeId=a.HeadOfficeRevenueOfficeId
                                },
                                Succeeded = true,
                                BankAccount = a.EmployeeBankAccount,
                                BankAccount1 = a.EmployeeBankAccount1,
                                BankAccount2 = a.EmployeeBankAccount2,
                                BankAccount3 = a.EmployeeBankAccount3,
                                BankName = a.EmployeeBankName,
                                BankName1 = a.EmployeeBankName1,
                                BankName2 = a.EmployeeBankName2,
                                BankName3 = a.EmployeeBankName3,
                                // The agent rows carry no selection, step, section, date, agent type,
                                // transaction or loan columns, so those stay empty rather than repeat
                                // the transaction id.
                                newData = new Application.Dtos.InternalPayersDto.NewData
                                {
                                    Lsd = a.UniqueTransId,
                                    UniqueTransId = a.UniqueTransId,
                                    SelectionId = null,
                                    StepNo = null,
                                    Section = null,
                                    SmapId = a.UniqueTransId,
                                    TransactionDate = null,
                                    RegDate = null,
                                    TaxAgentType = null
                                },
                                TransactionInfo = null,
                                LoanInfo = null
                            }).ToList();
                    }
                }
                // queryObj is still the empty list created at the start unless the mapping above
                // ran.
                return queryObj;
            }
        }

        /// <summary>
        /// Lists every row of the tax agent search view for one merchant, with no paging. Succeeded
        /// is false when the list is empty.
        /// </summary>
        public async Task<Response<List<TaxAgents>>> GetAllAGNoPaginationAsync(string merchantCode)
        {
            var data = new Response<List<TaxAgents>>();

            // The string has no interpolation holes, and the merchant code is passed as a SQL
            // parameter rather than written into the text.
            var query = $"SELECT * FROM [dbo].[vwTaxAgentSearch] WHERE MerchantCode = @MerchantCode";

            var parameters = new DynamicParameters();
            parameters.Add("MerchantCode", merchantCode);

            var taxAgents = await _dapper.GetAllAsync<TaxAgents>(query, parameters, CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);

            // An empty result still sets Data to the empty list rather than null, so callers can
            // enumerate it without a null check and must read Succeeded to tell whether anything
            // was found.
            if (taxAgents.Count == 0)
            {
                data.Succeeded = false;
                data.Message = "Record not found.";
                data.Data = taxAgents;
            }
            else
            {
                data.Succeeded = true;
                data.Message = "Record found.";
                data.Data = taxAgents;
            }
            return data;
        }

        /// <summary>
        /// Lists tax agents for one merchant that have a revenue office. The list can be narrowed
        /// to the given office ids, and the result uses the same found or not-found contract as the
        /// method above.
        /// </summary>
        public async Task<Response<List<TaxAgentViewModel>>> GetAllAGByRevenueOfficeAsync(List<long>? revenueOffices, string merchantCode)
        {
            var data = new Response<List<TaxAgentViewModel>>();
            var query = new StringBuilder();
            query.Append($"SELECT * FROM [dbo].[vwTaxAgents] WHERE MerchantCode = @MerchantCode ");
            // This condition is always applied, so agents without a revenue office are never
            // returned, even when no office filter is given.
            query.Append($"AND RevenueOfficeID IS NOT NULL ");
            // A null or empty list means no office filter. For example, passing [] returns every
            // agent of the merchant that has a revenue office.
            if (revenueOffices != null && revenueOffices.Any())
            {
                // Dapper expands a list parameter used with IN into one parameter per element. For
                // example, [3, 7] is sent as IN (@RevenueOffices1, @RevenueOffices2).
                query.Append($"AND RevenueOfficeID IN @RevenueOffices");
            }

            var parameters = new DynamicParameters();
            parameters.Add("MerchantCode", merchantCode);
            // This parameter is added in every case, but the SQL text only refers to it when the
            // IN clause was appended above.
            parameters.Add("RevenueOffices", revenueOffices);

            var taxAgents = await _dapper.GetAllAsync<TaxAgentViewModel>(query.ToString(), parameters, CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
            // As in the method above, Succeeded and the message depend only on whether any rows
            // came back, and Data is set to the result list either way.
            if (!taxAgents.Any())
            {
                data.Succeeded = false;
                data.Message = "Record not found.";
                data.Data = taxAgents;
            }
            else
            {
                data.Succeeded = true;
                data.Message = "Record found.";
                data.Data = taxAgents;
            }
            return data;
        }
    }
}
