/*
 * Finds the taxpayers that hold a given FENROTOR TIN and are registered under a given tax agent.
 * The public validation method hands the request's TIN and agent code straight to a private query.
 * That query joins Taxpayers to TaxAgents on the agent reference number and filters on both values
 * in the database. Each match becomes a search result that names the agent's organisation as
 * employer and carries the taxpayer's first address.
 */
using Application;
using Application.Dtos;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using DevExtreme.AspNet.Data;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;
using System.Dynamic;
using Infrastructure.Shared.DapperHelper;
using Dapper;
using Application.Commands;
using static Application.Dtos.InternalPayersDto;
using Microsoft.Extensions.Options;
using System.Net.Http.Json;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {


        public async Task<List<RegistrationInfoObjectResponse>> FetchTaxpayerInformationAsync(FetchPayerInput request, CancellationToken cancellationToken)
        {
            var registrationResponseDatum = new List<RegistrationInfoObjectResponse>();
            var results = await ReturnPayerDetailsByDigitsOnlyAsync(request.Utin, cancellationToken);

            return registrationResponseDatum;
        }

        /// <summary>
        /// Both FenrotorTin and AgentCode must be set by the caller. The null-forgiving operators only
        /// quiet the compiler and add no runtime check.
        /// </summary>
        public async Task<List<SearchPayerResponseDto>> ValidateFenrotorTinWithAgentAsync(ValidateFenrotorTinDto request, CancellationToken cancellationToken)
        {
            // The list comes back as the query built it. When no taxpayer matches both the TIN and
            // the agent code, ToListAsync gives an empty list rather than null.
            return await GetPayerDetailsWithAgentAsync(request.FENROTOR!,
                                                                    request.AgentCode!);
        }

        /// <summary>
        /// The taxpayers holding the FENROTOR TIN that are registered under the agent whose TIN is
        /// agentCode, each with the agent as employer and the taxpayer's first address.
        /// </summary>
        private async Task<List<SearchPayerResponseDto>> GetPayerDetailsWithAgentAsync(string fenrotorTin, string agentCode)
        {
            // The inner join drops any taxpayer whose agent reference number matches no agent row.
            // Both filters go to the database, so an exact match is needed on the TIN and on the
            // agent's TIN.
            return await (from payer in _context.Taxpayers
                          join agent in _context.TaxAgents on payer.TaxAgentReferenceNumber equals agent.TaxAgentReferenceNumber
                          where payer.FENROTORTin == fenrotorTin && agent.TaxAgentTin == agentCode
                          select new SearchPayerResponseDto
                          {
                              // The address is a correlated subquery that takes Address1 from the
                              // row with the lowest AddressID. A taxpayer with no address still
                              // appears, with a null Address.
                              FirstName = payer.FirstName,
                              LastName = payer.Surname,
                              MiddleName = payer.OtherName,
                              EmployerName = agent.OrganizationName,
                              Address = _context.Addresss
                                  .Where(a => a.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber)
                                  .OrderBy(a => a.AddressID)
                                  .Select(a => a.Address1)
                                  .FirstOrDefault(),
                              TaxPayerReferenceNo = payer.TaxPayerReferenceNumber
                          }).ToListAsync();
        }
    }
}
