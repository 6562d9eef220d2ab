/*
 * Implements three IEntityManager lookups on the partial EntityManagerAsync class by forwarding
 * each call to another method of the same class, reshaping the result only for the taxpayer
 * lookup.
 */
using Application.Interfaces;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Application.Dtos;
using Application;
using Application.Commands;
using Application.Dtos.TaxAgent;
using System.Threading;
using System.Transactions;
using Microsoft.EntityFrameworkCore;
using Domain;
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Net.Http.Headers;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync: IEntityManager
    {
        public async Task<Response<ViewTaxPayerDto>> GetTaxPayerByTaxPayerId(SearchParameters searchParameters)
        {
            // The search helper's response is unwrapped to its Data, and a new Response is built
            // around that payload alone.
            var taxPayer = (await GetSearchPayerRecordAsync(searchParameters)).Data;
            return new Response<ViewTaxPayerDto>(taxPayer);
        }

        #region Tax Agent Profiles
        public async Task<List<ViewTaxPayerDto>> GetTaxAgentProfiles(int taxAgentId, string taxAgentUtin)
        {
            // Profiles are looked up by the agent's UTIN through the staff-register query.
            return await GetRegisterStaff(taxAgentUtin);
        }
        #endregion

        public async Task<Response<IQueryable<TaxAgentQueryResultDto>>> GetAssignedTaxAgentsForMerchant(string merchantCode, CancellationToken cancellationToken)
        {
            // The caller's cancellation token is passed through to the helper unchanged.
            return await GetTaxAgentListAsync(merchantCode, cancellationToken: cancellationToken);
        }
    }
}
