/*
 * Loads every row of the tax payer search view for one merchant code through Dapper and wraps the
 * list in a Response. When no rows come back, it reports failure with an empty list. When high net
 * worth filtering is requested, it keeps only the tax payers whose TaxpayerId appears in that
 * merchant's high net worth list.
 */
using Application;
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Dapper;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Domain.Common;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Shared.Services;
using InternalPayersDto = Application.Dtos.InternalPayersDto;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Schema;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Only an explicit true filters; false, the default, and null all return the full merchant
        /// list.
        /// </summary>
        public async Task<Response<List<InternalPayersDto.TaxPayers>>> GetAllTaxPayerSearchAsync(string merchantCode, bool? filterHighNetWorthIndividuals = false)
        {
            var response = new Response<List<InternalPayersDto.TaxPayers>>();
            try
            {
                var query = $"SELECT * FROM [dbo].[vwTaxPayerSearch] WHERE MerchantCode = @MerchantCode";


                // MerchantCode is bound as a parameter rather than concatenated into the SQL text.
                var parameters = new DynamicParameters();
                parameters.Add("MerchantCode", merchantCode);



                var result = await _dapper.GetAllAsync<InternalPayersDto.TaxPayers>(query, parameters, CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);

                var tax_payers = result.ToList();

                // An empty result returns early with Succeeded false and an empty list rather than
                // null, so the high net worth lookup never runs.
                if (!tax_payers.Any())
                {
                    response.Succeeded = false;
                    response.Message = "Record not found.";
                    response.Data = tax_payers;
                    return response;
                }

                response.Succeeded = true;
                response.Message = "Record found.";
                response.Data = tax_payers;


                // Check if filtering is requested
                if (filterHighNetWorthIndividuals == true)
                {
                    var highNetWorthIndividuals = await GetAllHighNetWorthIndividualsAsync(merchantCode);
                    // A null or empty high net worth list leaves the unfiltered result in place,
                    // so 10 tax payers and 0 matches still return all 10.
                    if (highNetWorthIndividuals != null && highNetWorthIndividuals.Count > 0)
                    {
                        // Keeps the view's row order. The filtered list may be empty while
                        // Succeeded stays true.
                        var filteredTaxPayers = tax_payers
                            .Where(tp => highNetWorthIndividuals.Any(i => i.TaxpayerId == tp.TaxpayerId))
                            .ToList();

                        response.Succeeded = true;
                        response.Message = "Record found.";
                        response.Data = filteredTaxPayers; // Pass filtered list
                    }
                }

                return response;
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so errors reach the caller instead
                // of being put into the Response.
                throw;
            }
        }
    }
}
