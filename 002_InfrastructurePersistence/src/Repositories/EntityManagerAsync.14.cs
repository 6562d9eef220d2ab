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
using Application.Dtos.TaxAgentProvider;
using Application.Dtos.TaxAgentWallet;
using Application.Dtos.TapTaxAgentLicenseType;
using Application.Dtos.TaxType;
using Application.Dtos.TaxAgentPosting;
using Application.Dtos.TapTaxAgentCommission;
using Domain.LookUp;
using System.Threading;
using Application.Queing;
using TaxAgentWallet = Domain.TaxAgentWallet;
using TaxAgentProvider = Domain.TaxAgentProvider;
using Infrastructure.Persistence.Repository;
using System.Transactions;
using Application.Dtos.Taxpayer;
using Application.Types;
using Domain.Dtos;
using Domain.TapBillingSync;
using Application.Dtos.TapBillingSync;
using Domain.TapCommon;
using Domain.Taxpayer;
using Application.Dtos.TaxPayerAssignToTaxAgentSubsidiary;
using Domain.TaxAgentHead;
using Domain.TapTaxAgentNotificationType;
using Microsoft.EntityFrameworkCore;
using Application.Dtos.TapTaxAgentSetting;
using Domain.AccountPosting;
using Application.Dtos.Common;
using Application.Dtos.TaxPayerVersion;
using Domain;
using Application.Dtos.TaxAgentRejectedTransaction;
using Application.Dtos.TaxAgentException;
using Application.AppConstants;
using System.Linq.Expressions;
using Application.Dtos.TapTaxAgentNotificationType;
using System.Reflection.Emit;
using Application.Dtos.MerchantTaxAgent;
using Application.Dtos.Posting;
using System.Net.Http.Headers;
using Infrastructure.Shared.Notifications;
using Domain.TapUser;
using Application.Dtos.TapUser;
using Domain.TapBillingSync.Query;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync: IEntityManager
    {
        /// <summary>
        /// Wraps whatever the repository returns without checking it, so no match and an error from
        /// the lookup reach the caller inside the response or as an exception.
        /// </summary>
        public async Task<Response<ViewTaxPayerDto>> GetTaxPayerByTaxPayerId(SearchParameters searchParameters)
        {
            var taxPayer = await _repositoryManager.TaxPayerInfoRepository.GetTaxPayerByTaxPayerId(searchParameters);
            return new Response<ViewTaxPayerDto>(taxPayer);
        }

        #region Tax Agent Commission
        /// <summary>
        /// Lists the profiles that share a tax agent's identifier number. The lookup keys on
        /// taxAgentUtin.
        /// </summary>
        public async Task<List<ViewTaxPayerDto>> GetTaxAgentProfiles(int taxAgentId, string taxAgentUtin)
        {
            // The list comes back as the repository built it, with no extra filtering or ordering
            // here.
            return await _repositoryManager.TaxAgentSubProfileRepository.GetTaxAgentProfiles(taxAgentUtin);
        }
        #endregion

        /// <summary>
        /// Returns the repository's response unchanged, so callers receive a query result rather
        /// than a materialised list.
        /// </summary>
        public async Task<Response<IQueryable<TaxAgentQueryResultDto>>> GetAssignedTaxAgentsForMerchant(string merchantCode, CancellationToken cancellationToken)
        {
            return await _repositoryManager.TaxAgentRepository.GetAssignedTaxAgentsForMerchant(merchantCode);
        }
    }
}
