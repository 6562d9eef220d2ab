/*
 * Runs taxpayer and tax agent lookups for the entity manager. It uses Entity Framework queries on
 * _context for taxpayers and tax agent counts, and raw SQL through _dapper against the
 * vwTaxAgentSearch view for agent searches. SearchTaxpayer runs an email search and a phone search
 * separately and returns both outcomes side by side. GetTaxAgentByTinAsync counts the taxpayers
 * linked to an agent TIN. The two agent searches filter the view by merchant code, one also by
 * agency code and the other with paging. Each method wraps its result in a Response carrying
 * Succeeded and Message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Application;
using static Application.Dtos.InternalPayersDto;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using AutoMapper;
using Dapper;
using DevExtreme.AspNet.Data;
using Domain.Entities;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Search Taxpayer
        /// </summary>
        /// <param name="email"></param>
        /// <param name="phoneNo"></param>
        /// <returns></returns>
        public async Task<Response<TaxPayerCheckResponse>> SearchTaxpayer(string? email, string? phoneNo)
        {
            var result = new TaxPayerCheckResponse();
            var response = new Response<TaxPayerCheckResponse>();

            // When both inputs are null, empty or whitespace, the method returns early with Data
            // left null and Succeeded false.
            if (string.IsNullOrWhiteSpace(email) && string.IsNullOrWhiteSpace(phoneNo))
            {
                response.Message = "Please provide either email or phone number to search.";
                response.Succeeded = false;

                return response;
            }

            // Search by Email if provided
            if (!string.IsNullOrWhiteSpace(email))
            {
                // The filter is applied after projecting to TaxPayerDetails, comparing the
                // projected Email column. With no ordering, if several taxpayers share an email,
                // which one is returned is not fixed. The result is null when nothing matches.
                result.RecordFoundWithEmail = await _context.Taxpayers
                    .Select(x => new TaxPayerDetails
                    {
                        PayerUtin = x.PayerUtin,
                        Surname = x.Surname,
                        FirstName = x.FirstName,
                        OtherName = x.OtherName,
                        Email = x.Email,
                    })
                    .FirstOrDefaultAsync(x => x.Email == email).ConfigureAwait(false);
            }

            // Search by Phone Number if provided
            if (!string.IsNullOrWhiteSpace(phoneNo))
            {
                // The inner join on TaxPayerReferenceNumber means a taxpayer with no telephone row
                // can never be found by phone. The number may sit in any of the three phone slots,
                // and again the first match is taken without ordering.
                result.RecordFoundWithPhoneNo = await _context.Taxpayers
                    .Join(
                        _context.Telephones,
                        t => t.TaxPayerReferenceNumber,
                        tel => tel.TaxPayerReferenceNumber,
                        (t, tel) => new { t, tel })
                    .Where(x => x.tel.PhoneNo1 == phoneNo ||
                                x.tel.PhoneNo2 == phoneNo ||
                                x.tel.PhoneNo3 == phoneNo)
                    .Select(x => new TaxPayerDetails
                    {
                        PayerUtin = x.t.PayerUtin,
                        Surname = x.t.Surname,
                        FirstName = x.t.FirstName,
                        OtherName = x.t.OtherName,
                        Email = x.t.Email,
                        PhoneNo1 = x.tel.PhoneNo1,
                        PhoneNo2 = x.tel.PhoneNo2,
                        PhoneNo3 = x.tel.PhoneNo3
                    })
                    .FirstOrDefaultAsync().ConfigureAwait(false);
            }

            // Combine results
            response.Data = result;

            // Succeeded when either search found a record
            response.Succeeded = result.RecordFoundWithEmail != null || result.RecordFoundWithPhoneNo != null;

            // For example, if the email matches but the phone does not, Succeeded is true,
            // RecordFoundWithEmail is set and RecordFoundWithPhoneNo is null, so callers must
            // check each field.
            return response;
        }

        /// <summary>
        /// Get Tax agent by TaxAgentTIN
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<Response<TaxAgentCountDto>> GetTaxAgentByTinAsync(GetTaxAgentByTaxAgentTINQuery request, CancellationToken cancellationToken)
        {
            // The query counts joined rows, that is, taxpayers whose TaxAgentReferenceNumber
            // equals that of an agent with the requested TIN. An unknown TIN or an agent without
            // taxpayers gives 0, and the response still reports success. N0 formatting follows the
            // current culture, so 12345 becomes "12,345" under en-US.
            var result = await (from p in _context.TaxAgents
                                join e in _context.Taxpayers on p.TaxAgentReferenceNumber equals e.TaxAgentReferenceNumber
                                where p.TaxAgentTin == request.TaxAgentTIN
                                select 1).CountAsync(cancellationToken);

            // Create the TaxAgentCountDto with the total number formatted as a string
            var totalCount = new TaxAgentCountDto
            {
                TotalNumber = result.ToString("N0") // Formats the number with commas
            };

            // Construct the response
            return new Response<TaxAgentCountDto>
            {
                Data = totalCount,
                Succeeded = true,
                Message = "Tax agents retrieved successfully."
            };
        }

        /// <summary>
        /// Search TaxAgents
        /// </summary>
        /// <param name="merchantCode"></param>
        /// <param name="agencyCode"></param>
        /// <returns></returns>
        public async Task<Response<List<TaxAgents>>> SearchTaxAgentsAsync(string merchantCode, string agencyCode)
        {
            // Both codes must match exactly. There is no paging or ordering, so every matching row
            // of the view is loaded.
            var response = new Response<List<TaxAgents>>();

            // Define SQL query
            var sql = "SELECT * FROM [dbo].[vwTaxAgentSearch] WHERE MerchantCode = @MerchantCode AND AgencyCode = @AgencyCode";

            // Execute the query using Dapper
            var parameters = new DynamicParameters();
            // The names are given without the @ prefix. Dapper binds them to @MerchantCode and
            // @AgencyCode in the SQL text.
            parameters.Add("MerchantCode", merchantCode);
            parameters.Add("AgencyCode", agencyCode);

            var result = await _dapper
                .GetAllAsync<TaxAgents>(sql, parameters, System.Data.CommandType.Text, _appSettings.DefaultConnection)
                .ConfigureAwait(false);

            // Check if result is empty and handle accordingly
            if (result.Count == 0)
            {
                // The empty list is still placed in Data, so on both branches callers receive a
                // list rather than null.
                response.Succeeded = false;
                response.Message = "Record not found.";
                response.Data = result;
            }
            else
            {
                response.Succeeded = true;
                response.Message = "Record found.";
                response.Data = result;
            }

            return response;
        }

        /// <summary>
        /// Search TaxAgents
        /// </summary>
        /// <param name="loadOptions"></param>
        /// <param name="merchantCode"></param>
        /// <returns></returns>
        public async Task<Response<List<TaxAgents>>> GetTaxAgentsAsync(DataSourceLoadOptions loadOptions, string merchantCode)
        {
            var response = new Response<List<TaxAgents>>();

            // Calculate pagination values
            int skip = loadOptions.Skip != 0 ? loadOptions.Skip : 0;
            // Skip passes through unchanged. Only a Take of 0 is replaced, by 20. For example,
            // Skip 40 with Take 0 returns rows 41 to 60 in PayerName order.
            int take = loadOptions.Take != 0 ? loadOptions.Take : 20;

            // Define SQL query
            var sql = @"
                        SELECT * FROM [dbo].[vwTaxAgentSearch] 
                        WHERE MerchantCode = @MerchantCode
                        ORDER BY PayerName
                        OFFSET @Skip ROWS FETCH NEXT @Take ROWS ONLY";

            // Execute the query using Dapper
            var parameters = new DynamicParameters();
            parameters.Add("MerchantCode", merchantCode);
            parameters.Add("Skip", skip);
            parameters.Add("Take", take);

            // SQL Server requires the ORDER BY for OFFSET and FETCH. Rows with equal PayerName
            // have no fixed order among themselves, so such ties may shift between pages.
            var result = await _dapper
                .GetAllAsync<TaxAgents>(sql, parameters, System.Data.CommandType.Text, _appSettings.DefaultConnection)
                .ConfigureAwait(false);

            // Fetch total count for pagination
            var totalCountSql = "SELECT COUNT(*) FROM [dbo].[vwTaxAgentSearch] WHERE MerchantCode = @MerchantCode";
            // The same parameters object is reused here. This statement refers only to
            // @MerchantCode.
            await _dapper
                .QueryFirstOrDefaultAsync<int>(totalCountSql, parameters, System.Data.CommandType.Text, _appSettings.DefaultConnection)
                .ConfigureAwait(false);

            // Check if result is empty and handle accordingly
            if (!result.Any())
            {
                // An empty page reports "Record not found." even when the merchant has rows, for
                // example when Skip is past the last row.
                response.Succeeded = false;
                response.Message = "Record not found.";
                response.Data = result;
            }
            else
            {
                response.Succeeded = true;
                response.Message = "Record found.";
                response.Data = result;
            }

            return response;
        }
    }
}
