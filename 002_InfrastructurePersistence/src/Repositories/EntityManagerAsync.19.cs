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
            var results = await ReturnPayerDetailsByDigitsOnlyAsync(request.Utin);

            return registrationResponseDatum;
        }

        /// <summary>
        /// Both FenrotorTin and AgentCode must be set by the caller. The null-forgiving operators only
        /// quiet the compiler and add no runtime check.
        /// </summary>
        public async Task<List<SearchPayerResponseDto>> ValidateFenrotorTinWithAgentAsync(ValidateFenrotorTinDto request, CancellationToken cancellationToken)
        {
            var searchPayer = new List<SearchPayerResponseDto>();
            // The empty list created above is replaced by the lookup result, which is returned
            // unchanged.
            searchPayer = await GetPayerDetailsWithAgentAsync(request.FENROTOR!,
                                                                    request.AgentCode!);
            return searchPayer;
        }
    }
}
