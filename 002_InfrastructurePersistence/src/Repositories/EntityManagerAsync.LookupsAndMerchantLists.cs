/*
 * Reads reference lookups and merchant-scoped lists of tax agents and taxpayers through the shared
 * EF Core context, and through Dapper and ADO.NET stored-procedure calls. Most methods wrap their
 * result in a Response whose Succeeded flag and "Record found."/"Record not found." message follow
 * whether rows came back, and Data still holds an empty collection on the empty path.
 * FetchTaxAgentsByMerchantCode and GetPayerList return deferred IQueryable values that run once
 * for Any() and again when enumerated. The two agent-information fetches read only the second
 * result set of their procedure, map columns by name and copy the request's identity fields into
 * each RegResponse.
 */
using Application;
using Application.Dtos;
using static Application.Dtos.InternalPayersDto;
using Application.Dtos.TaxAgent;
using Application.Enums;
using Application.Exceptions;
using Application.Interfaces;
using Application.Queries;
using AutoMapper;
using Dapper;
using DevExtreme.AspNet.Data;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Services;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Loads every BusinessTypes row with no filter and converts the entity list to DTOs
        /// through the injected AutoMapper instance. The request argument plays no part in the
        /// query.
        /// </summary>
        public async Task<Response<List<BusinessTypeDto>>> GetBusinessTypeListsAsync(GetBusinessTypeListsQuery request, CancellationToken cancellationToken)
        {
            List<BusinessTypeDto> businessTypes = new();
            Response<List<BusinessTypeDto>> record = new();
            List<BusinessType> businesstypeList = await _context.BusinessTypes.ToListAsync(cancellationToken).ConfigureAwait(false);
            // An empty table returns Succeeded false with an empty list in Data rather than null,
            // so callers can enumerate Data without a null check on either path.
            if (!businesstypeList.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = businessTypes;
                return record;
            }
            // Mapping runs only once rows are known to exist. It relies on a List<BusinessType> to
            // List<BusinessTypeDto> map being configured; otherwise AutoMapper throws here.
            businessTypes = _mapper.Map<List<BusinessTypeDto>>(businesstypeList);
            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = businessTypes;
            return record;
        }
        /// <summary>
        /// Same pattern as GetBusinessTypeListsAsync for the BusinessOwnships table: load every
        /// row, return an empty list with Succeeded false when none exist, and otherwise map the
        /// rows to DTOs through AutoMapper.
        /// </summary>
        public async Task<Response<List<BusinessOwnshipDto>>> GetBusinessOwnerShipListsAsync(CancellationToken cancellationToken)
        {
            List<BusinessOwnshipDto> businessOwnships = new();
            Response<List<BusinessOwnshipDto>> record = new();
            List<BusinessOwnship> businessOwnshipList = await _context.BusinessOwnships.ToListAsync(cancellationToken).ConfigureAwait(false);
            if (!businessOwnshipList.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = businessOwnships;
                return record;
            }
            businessOwnships = _mapper.Map<List<BusinessOwnshipDto>>(businessOwnshipList);
            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = businessOwnships;
            return record;
        }
        /// <summary>
        /// Lists only the revenue offices whose MerchantCode equals the configured
        /// _appSettings.MerchantCode, sorted by name. MerchantId on each DTO comes from settings
        /// rather than from the row, and the numeric office code is turned into a string inside the
        /// projection.
        /// </summary>
        public async Task<Response<List<RevenueOfficeDto>>> GetRevenueOfficeAsync(CancellationToken cancellationToken)
        {
            Response<List<RevenueOfficeDto>> record = new();
            List<RevenueOfficeDto> revenueOffices = await _context.RevenueOffices
                .Where(x => x.MerchantCode == _appSettings.MerchantCode)
              .Select(g => new RevenueOfficeDto
              {
                  MerchantId = _appSettings.MerchantId,
                  RevenueOfficeAddress = g.RevenueOfficeAddress,
                  RevenueOfficeCode = Convert.ToString(g.RevenueOfficeCode),
                  RevenueOfficeEmailAddress = g.RevenueOfficeEmailAddress,
                  RevenueOfficeId = g.RevenueOfficeId,
                  RevenueOfficeName = g.RevenueOfficeName,
                  RevenueOfficeTelephone = g.RevenueOfficeTelephone
              })
              .OrderBy(x => x.RevenueOfficeName).ToListAsync(cancellationToken);
            // The list is already projected and sorted, so the found and not-found paths differ
            // only in Succeeded and Message. Data is the same, possibly empty, list on both.
            if (!revenueOffices.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = revenueOffices;
                return record;
            }
            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = revenueOffices;
            return record;
        }
        /// <summary>
        /// Returns Gender entities as they are, with no DTO mapping, so callers receive the EF
        /// entity type directly.
        /// </summary>
        public async Task<Response<List<Gender>>> GetGenderListAsync(CancellationToken cancellationToken)
        {
            Response<List<Gender>> record = new();
            List<Gender> genders = await _context.Genders.ToListAsync(cancellationToken).ConfigureAwait(false);
            if (!genders.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = genders;
                return record;
            }
            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = genders;
            return record;
        }
        /// <summary>
        /// Same as the gender lookup, for the MaritalStatuses table: the entities are returned
        /// unmapped, and Succeeded is false when the table is empty.
        /// </summary>
        public async Task<Response<List<MaritalStatus>>> GetMaritalStatusListAsync(CancellationToken cancellationToken)
        {
            Response<List<MaritalStatus>> record = new();
            List<MaritalStatus> maritalStatus = await _context.MaritalStatuses.ToListAsync(cancellationToken).ConfigureAwait(false);
            if (!maritalStatus.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = maritalStatus;
                return record;
            }
            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = maritalStatus;
            return record;
        }

        /// <summary>
        /// Runs the FetchTaxAgentUTINList stored procedure through Dapper on the context's own
        /// connection, passing merchantCode. It then hands the multi-result reader to
        /// ToDataSourceLoadResultAsync, which applies the DevExtreme loadOptions to build the
        /// result.
        /// </summary>
        public async Task<Response<List<TaxAgents>>> GetTaxAgentsByMerchnatLoadOptionsCodeAsync(string merchantCode, DataSourceLoadOptions loadOptions, CancellationToken cancellationToken)
        {
            Response<List<TaxAgents>> record = new();
            DataSourceLoadResult queryResult = await _context.Database.GetDbConnection()
                       .QueryMultipleAsync("FetchTaxAgentUTINList", new
                       {
                           merchantCode = merchantCode
                       }, commandType: CommandType.StoredProcedure)
                       .ToDataSourceLoadResultAsync(loadOptions);

            // Both a null data collection and an empty one count as not found. Either way Data
            // gets a fresh empty list, so callers never see null.
            if (queryResult.data.IsNull() || queryResult.data.Count == 0)
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = new List<TaxAgents>();
                return record;
            }

            record.Succeeded = true;
            record.Message = "Record found.";
            // On success Data is the load result's own collection, already shaped by loadOptions,
            // not a copy of it.
            record.Data = queryResult.data;
            return record;
        }
        /// <summary>
        /// Uses the same FetchTaxAgentUTINList procedure as the load-options variant, but with no
        /// paging or filtering: every row for merchantCode comes back.
        /// </summary>
        public async Task<Response<List<TaxAgents>>> FetchTaxAgentsByMerchantCodeOldAsync(string merchantCode, CancellationToken cancellationToken)
        {
            Response<List<TaxAgents>> record = new();
            // The procedure call is awaited in full first. The query expression then runs in
            // memory over the returned rows, building a new TaxAgents for each one.
            List<TaxAgents> source = (from t in await _context.Database.GetDbConnection()
                       .QueryAsync<TaxAgents>("FetchTaxAgentUTINList", new
                       {
                           merchantCode = merchantCode
                       }, commandType: CommandType.StoredProcedure)
                                            select new TaxAgents
                                            {
                                                // Only the members listed here are copied. Any other
                                                // TaxAgents member keeps its default value in the
                                                // new object, even if Dapper filled it on the source
                                                // row.
                                                PayerUtin = t.PayerUtin,
                                                UIN = t.UIN,
                                                PayerName = t.PayerName,
                                                Email = t.Email,
                                                ContactName = t.ContactName,
                                                TypeOfCustomer = t.TypeOfCustomer,
                                                MetaData = t.MetaData,
                                                PhoneNo = t.PhoneNo,
                                                TIN = t.TIN,
                                                RevenueOfficeID = t.RevenueOfficeID,
                                                RevenueOfficeName = t.RevenueOfficeName,
                                                AgencyMerchantCode = t.AgencyMerchantCode,
                                                LgaId = t.LgaId,
                                                LgaName = t.LgaName,
                                                StateId = t.StateId,
                                                StateName = t.StateName,
                                                DateCreated = t.DateCreated,
                                                FENROTORTin = t.FENROTORTin,
                                                DateLastPaid = t.DateLastPaid,
                                                BusinessTypeID = t.BusinessTypeID,
                                                BusinessOwnshipID = t.BusinessOwnshipID,
                                                BusinessTypeName = t.BusinessTypeName,
                                                BusinessOwnship = t.BusinessOwnship
                                            }).ToList();
            // The copied list is returned on both paths; only Succeeded and Message show whether
            // the procedure produced rows.
            if (!source.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = source;
                return record;
            }
            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = source;
            return record;
        }
        /// <summary>
        /// The join on TaxAgentTypes is an inner join by merchant code and the payer's own type id.
        /// Payers whose AgencyMerchantCode has no row for their type are dropped. All other joins
        /// are left joins, so their names come back null when the lookup row is missing.
        /// </summary>
        public async Task<Response<IQueryable<TaxAgentQueryResultDto>>> GetTaxAgentQueryResultsOptimizedAsync(string merchantCode, CancellationToken cancellationToken)
        {
            // Data ends up as an in-memory list exposed through AsQueryable. Further LINQ a caller
            // adds to it runs in process, not in SQL.
            Response<IQueryable<TaxAgentQueryResultDto>> record = new();

            // The where clause and the inner join both use AgencyMerchantCode, so a row survives
            // only when the type is defined for that same merchant. Example: a payer under
            // merchant M with TaxPayerTypeID 3 is kept only if TaxAgentTypes has a row with
            // MerchantCode M and TaxAgentTypeId 3. A lookup table with repeated keys would repeat
            // the payer once per match.
            var query = await (from payer in _context.Taxpayers
                               join taxAgentType in _context.TaxAgentTypes on new { MerchantCode = payer.AgencyMerchantCode, TypeId = payer.TaxPayerTypeID } equals new { taxAgentType.MerchantCode, TypeId = taxAgentType.TaxAgentTypeId }
                               join gender in _context.Genders on payer.GenderId equals gender.GenderId into genderGroup
                               from gender in genderGroup.DefaultIfEmpty()
                               join businessType in _context.BusinessTypes on payer.BusinessTypeId equals businessType.BusinessTypeId into businessTypeGroup
                               from businessType in businessTypeGroup.DefaultIfEmpty()
                               join businessOwnship in _context.BusinessOwnships on payer.BusinessOwnshipId equals businessOwnship.BusinessOwnshipID into businessOwnshipGroup
                               from businessOwnship in businessOwnshipGroup.DefaultIfEmpty()
                               join revenueOffice in _context.RevenueOffices on payer.RevenueOfficeId equals revenueOffice.RevenueOfficeId into revenueOfficeGroup
                               from revenueOffice in revenueOfficeGroup.DefaultIfEmpty()
                               join state in _context.States on payer.StateId equals state.StateId into stateGroup
                               from state in stateGroup.DefaultIfEmpty()
                               join lga in _context.Lgas on payer.LgaId equals lga.LgaId into lgaGroup
                               from lga in lgaGroup.DefaultIfEmpty()
                               join assessmentMethod in _context.AssessmentMethods on payer.AssessmentMethodId equals assessmentMethod.AssessmentMethodId into assessmentMethodGroup
                               from assessmentMethod in assessmentMethodGroup.DefaultIfEmpty()
                               where payer.AgencyMerchantCode == merchantCode
                               select new TaxAgentQueryResultDto
                               {
                                   // UTIN comes from Utin, Name from OrganizationName and
                                   // TypeOfCustomer from the inner-joined type. The id columns are
                                   // always copied from the payer itself, so an id can be set
                                   // while its joined name is null.
                                   UTIN = payer.Utin,
                                   UIN = payer.UIN,
                                   Name = payer.OrganizationName,
                                   Email = payer.Email,
                                   ContactName = payer.ContactName,
                                   TypeOfCustomer = taxAgentType.TaxAgentTypeName,
                                   MetaData = payer.MetaData,
                                   PhoneNumber = payer.PhoneNumber1,
                                   TaxAgentTIN = payer.TaxAgentTin,
                                   RevenueOfficeID = payer.RevenueOfficeId,
                                   AgencyMerchantCode = payer.AgencyMerchantCode,
                                   Datecreated = payer.DateCreated,
                                   GenderId = payer.GenderId,
                                   GenderName = gender.GenderName,
                                   BusinessTypeID = payer.BusinessTypeId,
                                   BusinessTypeName = businessType.BusinessType1,
                                   BusinessOwnshipID = payer.BusinessOwnshipId,
                                   BusinessOwnshipName = businessOwnship.BusinessOwnshipName,
                                   RevenueOfficeName = revenueOffice.RevenueOfficeName,
                                   LgaId = payer.LgaId,
                                   LgaName = lga.LgaName,
                                   StateId = payer.StateId,
                                   StateName = state.StateName,
                                   Nin = payer.Nin,
                                   DOB = payer.Dob,
                                   AssessmentMethodId = payer.AssessmentMethodId,
                                   AssessmentMethodName = assessmentMethod.AssessmentMethodName,
                               }).ToListAsync(cancellationToken);

            // ToListAsync has already run the query. Any() here only inspects the list in memory.
            if (!query.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = query.AsQueryable();
                return record;
            }

            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = query.AsQueryable();
            return record;
        }

        /// <summary>
        /// Composes, without running, a query over the merchant's adhoc registrations. The join on
        /// Lgas is an inner join, so an adhoc row whose LgaId matches no Lgas row is left out of
        /// the result.
        /// </summary>
        private IQueryable<PayerDto> FetchAdhocPayers(string merchantCode)
        {
            try
            {
                return from ah in _context.AdhocRegs
                       join lga in _context.Lgas on ah.LgaId equals lga.LgaId
                       where ah.MerchantCode == merchantCode
                       select new PayerDto
                       {
                           // Adhoc columns are renamed into the agent shape: STIN becomes
                           // PayerUtin, JTBTIN becomes FENROTORTin and RegistrationNumber becomes
                           // CACNumber. Fixed values "Adhoc" and "AD" mark the source, and columns
                           // adhoc rows lack are set to null or false. The members follow the same
                           // order as FetchTaxAgents' projection, because the two queries are
                           // concatenated.
                           PayerName = ah.PayerName,
                           PayerUtin = ah.STIN,
                           Address = ah.Address,
                           Email = ah.Email,
                           FENROTORTin = ah.JTBTIN,
                           TelephoneNumber = ah.PhoneNumber,
                           MerchantCode = ah.MerchantCode,
                           StateId = ah.StateId,
                           TownID = null,
                           LgaId = ah.LgaId,
                           LgaName = lga.LgaName,
                           PayerType = "Adhoc",
                           IsPramary = false,
                           IsParent = false,
                           StaffNumber = null,
                           CACNumber = ah.RegistrationNumber,
                           RegTypeCode = "AD",
                           RevenueOfficeID = null,
                           RevenueOfficeName = null,
                           DateCreated = null,
                           TaxAgentReferenceNumber = null,
                           BusinessTypeID = ah.BusinessTypeId,
                           BusinessOwnshipId = ah.BusinessOwnshipID,
                           ContactName = ah.ContactName,

                       };
            }
            catch (Exception ex)
            {
                // An exception thrown while the query is being composed is passed to the shared
                // ExceptionExtensions.Output helper.
                Infrastructure.Shared.Helpers.ExceptionExtensions.Output(ex);
                // After such an exception, the method returns an empty in-memory queryable instead
                // of throwing to the caller.
                return Enumerable.Empty<PayerDto>().AsQueryable();
            }
        }

        /// <summary>
        /// A null merchantCode falls back to the configured _appSettings.MerchantCode. An empty
        /// string is not null, so it is used as given.
        /// </summary>
        public Response<IQueryable<PayerDto>> FetchTaxAgentsByMerchantCode(string? merchantCode)
        {
            Response<IQueryable<PayerDto>> result = new();
            merchantCode = merchantCode ?? _appSettings.MerchantCode;
            IQueryable<PayerDto> payers = FetchTaxAgents(merchantCode);
            // Any() runs the combined agents-plus-adhoc query once, only to set Succeeded. Data
            // stays deferred and runs again when the caller enumerates it, so the two can differ
            // if rows change in between.
            result.Succeeded = payers.Any();
            result.Message = result.Succeeded == true ? "Record found." : "Record not found.";
            result.Data = payers;
            return result;
        }

        /// <summary>
        /// The merchant's tax agents followed by its adhoc payers, as one deferred query. Agents
        /// take their address, LGA and revenue office through Organizatiocontact and carry
        /// PayerType "org"; the left joins repeat an agent once per contact row, as the SQL does.
        /// </summary>
        private IQueryable<PayerDto> FetchTaxAgents(string merchantCode)
        {
            // The contact-person join is keyed on the agent, independent of Organizatiocontact, so
            // the rows multiply. Example: an agent with 2 contact rows and 3 contact persons
            // yields 6 rows. The address, LGA and revenue office chain hangs off the contact row,
            // so with no contact row all three come back null.
            IQueryable<PayerDto> agents = from ta in _context.TaxAgents
                                          join oc in _context.Organizatiocontacts on ta.TaxAgentReferenceNumber equals oc.TaxAgentReferenceNumber into ocGroup
                                          from oc in ocGroup.DefaultIfEmpty()
                                          join cp in _context.ContactPersons on ta.TaxAgentReferenceNumber equals cp.TaxAgentReferenceNumber into cpGroup
                                          from cp in cpGroup.DefaultIfEmpty()
                                          join address in _context.Addresss on oc.AddressID equals address.AddressID into addressGroup
                                          from address in addressGroup.DefaultIfEmpty()
                                          join lga in _context.Lgas on address.LgaId equals lga.LgaId into lgaGroup
                                          from lga in lgaGroup.DefaultIfEmpty()
                                          join revenueOffice in _context.RevenueOffices on address.RevenueOfficeID equals revenueOffice.RevenueOfficeId into revenueOfficeGroup
                                          from revenueOffice in revenueOfficeGroup.DefaultIfEmpty()
                                          where ta.MerchantCode == merchantCode
                                          select new PayerDto
                                          {
                                              // Address1 and Address2 are joined with a space, and
                                              // a null part becomes an empty string. Example: "12
                                              // Main" and null give "12 Main ", and a missing
                                              // address gives " ". StateId comes from the LGA row
                                              // and is cast to int? so a missing LGA yields null.
                                              PayerName = ta.OrganizationName,
                                              PayerUtin = ta.TaxAgentTin,
                                              Address = (address.Address1 ?? "") + " " + (address.Address2 ?? ""),
                                              Email = ta.Email,
                                              FENROTORTin = ta.FENROTORTin,
                                              TelephoneNumber = ta.MobileLine,
                                              MerchantCode = ta.MerchantCode,
                                              StateId = (int?)lga.StateId,
                                              TownID = address.TownID,
                                              LgaId = address.LgaId,
                                              LgaName = lga.LgaName,
                                              PayerType = "org",
                                              IsPramary = ta.IsPramary,
                                              IsParent = ta.IsParent,
                                              StaffNumber = ta.StaffNumber,
                                              CACNumber = ta.RegistrationNumber,
                                              RegTypeCode = ta.RegTypeCode,
                                              RevenueOfficeID = address.RevenueOfficeID,
                                              RevenueOfficeName = revenueOffice.RevenueOfficeName,
                                              DateCreated = ta.Datecreated,
                                              TaxAgentReferenceNumber = ta.TaxAgentReferenceNumber,
                                              BusinessTypeID = ta.BusinessTypeId,
                                              BusinessOwnshipId = ta.BusinessOwnshipId,
                                              ContactName = cp.Name,
                                          };
            // The adhoc rows follow the agents in one query, so this is a single database round
            // trip for each enumeration.
            return agents.Concat(FetchAdhocPayers(merchantCode));
        }
        /// <summary>
        /// Calls the same procedure as FetchTaxAgentsByMerchantCodeOldAsync for merchantCode, then
        /// keeps only rows whose AgencyMerchantCode equals agencyCode.
        /// </summary>
        public async Task<Response<List<TaxAgents>>> GetTaxAgentsByMerchantAndAgencyCodeAsync(string merchantCode, string agencyCode)
        {
            Response<List<TaxAgents>> record = new();
            // The agencyCode filter runs in memory after the whole procedure result is loaded. It
            // is an exact, case-sensitive string comparison, so "abc" does not match "ABC".
            List<TaxAgents> source = (from t in await _context.Database.GetDbConnection()
                       .QueryAsync<TaxAgents>("FetchTaxAgentUTINList", new
                       {
                           merchantCode = merchantCode
                       }, commandType: CommandType.StoredProcedure)
                                            where t.AgencyMerchantCode == agencyCode
                                            select new TaxAgents
                                            {
                                                PayerUtin = t.PayerUtin,
                                                UIN = t.UIN,
                                                PayerName = t.PayerName,
                                                Email = t.Email,
                                                ContactName = t.ContactName,
                                                TypeOfCustomer = t.TypeOfCustomer,
                                                MetaData = t.MetaData,
                                                PhoneNo = t.PhoneNo,
                                                TIN = t.TIN,
                                                RevenueOfficeID = t.RevenueOfficeID,
                                                RevenueOfficeName = t.RevenueOfficeName,
                                                AgencyMerchantCode = t.AgencyMerchantCode,
                                                LgaId = t.LgaId,
                                                LgaName = t.LgaName,
                                                StateId = t.StateId,
                                                StateName = t.StateName,
                                                DateCreated = t.DateCreated,
                                                FENROTORTin = t.FENROTORTin,
                                                DateLastPaid = t.DateLastPaid,
                                                BusinessTypeID = t.BusinessTypeID,
                                                BusinessOwnshipID = t.BusinessOwnshipID,
                                                BusinessTypeName = t.BusinessTypeName,
                                                BusinessOwnship = t.BusinessOwnship
                                            }).ToList();
            // A merchant with rows but none under agencyCode gets Succeeded false with an empty
            // list.
            if (!source.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = source;
                return record;
            }
            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = source;
            return record;
        }
        /// <summary>
        /// With the default false or with null, only organisations are returned. Passing true
        /// returns the merchant's high net worth individuals followed by its organisations.
        /// </summary>
        public async Task<Response<List<TaxPayers>>> GetTaxPayersByMerchantCodeAsync(string merchantCode, bool? filterHighNetWorthIndividuals = false)
        {
            Response<List<TaxPayers>> record = new();
            // Selects organisations only, tagged "CO". The query stays deferred until one of the
            // two branches below runs it. It assigns the same members in the same order as the
            // high net worth projection, as the Concat below needs.
            var query = from t in _context.TaxPayerOrganisations
                        where t.MerchantCode == merchantCode
                        select new TaxPayers
                        {
                            // The person-only members are set to null explicitly so both
                            // projections assign the same members. RegistrationNumber takes the
                            // CAC registration number.
                            MerchantCode = t.MerchantCode,
                            PayerName = t.OrganisationName,
                            FirstName = null,
                            Othernames = null,
                            LastName = null,
                            PayerUtin = t.Utin,
                            RevenueOfficeName = t.RevenueOfficeName,
                            RevenueOfficeId = t.RevenueOfficeId,
                            CreatedDate = t.CreatedDate,
                            Email = t.Email,
                            FENROTORTin = t.FenrotorTin,
                            Phone = t.TelephoneNo,
                            StateId = t.StateId,
                            TownId = t.TownId,
                            LgaId = t.LgaId,
                            IdentityNo = null,
                            GenderId = null,
                            OccupationId = null,
                            MaritalStatusId = null,
                            CourtesyTitle = null,
                            RegistrationNumber = t.CACRegistrationNo,
                            RegistrationTypeCode = "CO"
                        };

            // Only an explicit true enters this branch. Null and false both fall through to the
            // organisations-only query further down.
            if (filterHighNetWorthIndividuals != null && (filterHighNetWorthIndividuals ?? false) == true)
            {
                // Individuals build PayerName from first, optional middle and last name. Example:
                // "Ada", null, "Obi" gives "Ada Obi", and with middle "N" it gives "Ada N Obi".
                // IdentityNo comes from IndentityNo and CourtesyTitle from Title, and the rows are
                // tagged "PA".
                var highNetWorthIndividualsPayers = from t in _context.HighNetWorthIndividuals
                                                    where t.MerchantCode == merchantCode
                                                    select new TaxPayers
                                                    {
                                                        MerchantCode = t.MerchantCode,
                                                        PayerName = t.FirstName + " " + (t.MiddleName != null ? t.MiddleName + " " : "") + t.LastName,
                                                        FirstName = t.FirstName,
                                                        Othernames = t.MiddleName,
                                                        LastName = t.LastName,
                                                        PayerUtin = t.Utin,
                                                        RevenueOfficeName = t.RevenueOfficeName,
                                                        RevenueOfficeId = t.RevenueOfficeId,
                                                        CreatedDate = t.CreatedDate,
                                                        Email = t.Email,
                                                        FENROTORTin = t.FenrotorTin,
                                                        Phone = t.TelephoneNo,
                                                        StateId = t.StateId,
                                                        TownId = t.TownId,
                                                        LgaId = t.LgaId,
                                                        IdentityNo = t.IndentityNo,
                                                        GenderId = t.GenderId,
                                                        OccupationId = t.OccupationId,
                                                        MaritalStatusId = t.MaritalStatusId,
                                                        CourtesyTitle = t.Title,
                                                        RegistrationNumber = null,
                                                        RegistrationTypeCode = "PA"
                                                    };

                // Individuals come first and organisations second, fetched as one concatenated
                // query. A merchant with only organisations still gets Succeeded true here.
                List<TaxPayers> filteredIndividualPayers = await (highNetWorthIndividualsPayers.Concat(query)).ToListAsync();
                if (!filteredIndividualPayers.Any())
                {
                    record.Succeeded = false;
                    record.Message = "Record not found.";
                    record.Data = filteredIndividualPayers;
                    return record;
                }
                record.Succeeded = true;
                record.Message = "Record found.";
                record.Data = filteredIndividualPayers;
                return record;
            }

            // Organisations-only path: the deferred query built at the top runs here for the first
            // time.
            List<TaxPayers> payers = await query.ToListAsync();
            if (!payers.Any())
            {
                record.Succeeded = false;
                record.Message = "Record not found.";
                record.Data = payers;
                return record;
            }
            record.Succeeded = true;
            record.Message = "Record found.";
            record.Data = payers;
            return record;
        }
        /// <summary>
        /// The agent list's row: an agent with no revenue office shows office 0.
        /// </summary>
        private static readonly Expression<Func<TaxAgent, TaxAgentViewModel>> AgentView = t =>
            new TaxAgentViewModel
            {
                TaxAgentReferenceNumber = t.TaxAgentReferenceNumber,
                TaxAgentName = t.OrganizationName,
                TaxAgentUtin = t.TaxAgentTin,
                MerchantCode = t.MerchantCode,
                RevenueOfficeName = t.RevenueOfficeName,
                RevenueOfficeId = t.RevenueOfficeId ?? 0,
            };

        /// <summary>
        /// revenueOffices must not be null, since Any() is called on it. A non-empty list limits
        /// the result to agents in those offices. An empty list returns every agent of the
        /// merchant, including agents with no office, which AgentView shows as office 0.
        /// </summary>
        public async Task<Response<List<TaxAgentViewModel>>> GetAgentListAsync(string merchantCode, List<long> revenueOffices)
        {
            Response<List<TaxAgentViewModel>> record = new();
            if (revenueOffices.Any())
            {
                // Agents with a null RevenueOfficeId are excluded before the cast to long, so the
                // Contains test, which runs as an IN list in SQL, only sees real ids.
                List<TaxAgentViewModel> ta = await _context.TaxAgents
                                       .Where(t => t.MerchantCode == merchantCode && t.RevenueOfficeId != null && revenueOffices.Contains((long)t.RevenueOfficeId))
                                       .Select(AgentView).ToListAsync();
                if (!ta.Any())
                {
                    record.Succeeded = false;
                    record.Message = "Record not found.";
                    record.Data = ta;
                    return record;
                }
                record.Succeeded = true;
                record.Message = "Record found.";
                record.Data = ta;
                return record;
            }
            else
            {
                // Unfiltered branch: the same AgentView projection with only the merchant filter,
                // giving the same row shape as the filtered branch.
                List<TaxAgentViewModel> ta = await _context.TaxAgents
                                       .Where(t => t.MerchantCode == merchantCode)
                                       .Select(AgentView).ToListAsync();
                // Succeeded follows whether the list has rows, just as in the filtered branch;
                // only the way the response is built differs.
                record.Succeeded = ta.Any();
                record.Message = (record.Succeeded == true) ? "Record found." : "Record not found.";
                record.Data = ta;
                return record;
            }
        }
        /// <summary>
        /// Payer counterpart of GetAgentListAsync: the merchant's taxpayers, limited to the given
        /// revenue offices when the list is not empty. Data is the unexecuted query; Any() runs it
        /// once to set Succeeded.
        /// </summary>
        public Response<IQueryable<TaxPayerViewModel>> GetPayerList(string merchantCode, List<long> revenueOffices)
        {
            Response<IQueryable<TaxPayerViewModel>> record = new();
            // The merchant filter is applied first. The optional office filter below is added on
            // top of it, so both conditions end up in one SQL WHERE clause.
            IQueryable<Taxpayer> taxpayers = _context.Taxpayers.Where(t => t.MerchantCode == merchantCode);
            if (revenueOffices.Any())
            {
                // Once offices are given, payers with a null RevenueOfficeId are dropped, as in
                // GetAgentListAsync.
                taxpayers = taxpayers.Where(t => t.RevenueOfficeId != null && revenueOffices.Contains((long)t.RevenueOfficeId));
            }
            // The projection keeps only the reference number, UTIN and name, so the deferred query
            // selects just those columns.
            IQueryable<TaxPayerViewModel> payers = taxpayers.Select(t =>
                                   new TaxPayerViewModel
                                   {
                                       TaxPayerReferenceNumber = t.TaxPayerReferenceNumber,
                                       PayerUtin = t.PayerUtin,
                                       PayerName = t.PayerName,
                                   });
            record.Succeeded = payers.Any();
            record.Message = (record.Succeeded == true) ? "Record found." : "Record not found.";
            record.Data = payers;
            return record;
        }
        public List<RegResponse<FetchAgent>> FetchMultipleAgentInformation(List<Fetchinfo> request)
        {
            List<FetchAgent> agents = new();
            DataSet results = new();
            // The default of int? is null. It is the value used for blank numeric columns, which
            // keeps each conditional typed as int?.
            int? defaultIntValue = default;

            // CollectionHelper builds the table from the Fetchinfo objects. Its columns must match
            // the table type the procedure declares for @UtinTable.
            DataTable tableVariable = CollectionHelper.ConvertToDataTable(request);
            // The _dapper connection supplies only its connection string. The command runs on a
            // separate SqlConnection, which the inner using disposes.
            using (IDbConnection connection = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                using (var sqlCon = new Microsoft.Data.SqlClient.SqlConnection(connection.ConnectionString))
                {
                    sqlCon.Open();
                    using (Microsoft.Data.SqlClient.SqlCommand cmd = new("fetchInfoUtin", sqlCon))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@UtinTable", SqlDbType.Structured) { Value = tableVariable });
                        cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@type", SqlDbType.VarChar) { Value = "AG" });
                        // A CommandTimeout of 0 means ADO.NET waits for the procedure with no time
                        // limit.
                        cmd.CommandTimeout = 0;
                        using (Microsoft.Data.SqlClient.SqlDataAdapter da = new(cmd))
                        {
                            // Fill loads each result set into its own DataTable, in the order the
                            // procedure returns them.
                            da.Fill(results);
                        }
                    }
                }

                // Only the second result set holds agent rows. With fewer than two tables, or an
                // empty second table, agents stays empty and every request comes back with Source
                // "->None".
                if (results.Tables.Count > 1 && results.Tables[1].Rows.Count > 0)
                {
                    // Numeric columns become null when their string form is blank, and are
                    // otherwise parsed with Convert.ToInt32. RegistrationDate becomes null when
                    // blank.
                    agents = results.Tables[1].AsEnumerable().Select(row => new FetchAgent
                    {
                        TaxAgentReferenceNumber = row["TaxAgentReferenceNumber"].ObjectToString(),
                        OrganizationName = row["OrganizationName"].ObjectToString(),
                        TaxAgentTIN = row["TaxAgentTIN"].ObjectToString(),
                        RegistrationNumber = row["RegistrationNumber"].ObjectToString(),
                        RegistrationDate = string.IsNullOrWhiteSpace(row["RegistrationDate"].ObjectToString()) ? (DateTime?)null : Convert.ToDateTime(row["RegistrationDate"].ObjectToString()),
                        MerchantCode = row["MerchantCode"].ObjectToString(),
                        LandLine = row["LandLine"].ObjectToString(),
                        MobileLine = row["MobileLine"].ObjectToString(),
                        Email = row["Email"].ObjectToString(),
                        Datecreated = Convert.ToDateTime(row["DateCreated"].ObjectToString()),
                        BusinessOwnshipID = string.IsNullOrWhiteSpace(row["BusinessOwnshipID"].ObjectToString()) ? defaultIntValue : Convert.ToInt32(row["BusinessOwnshipID"].ObjectToString()),
                        BusinessOwnshipName = row["BusinessOwnshipName"].ObjectToString(),
                        BusinessTypeName = row["BusinessTypeName"].ObjectToString(),
                        BusinessTypeID = string.IsNullOrWhiteSpace(row["BusinessTypeID"].ToString()) ? defaultIntValue : Convert.ToInt32(row["BusinessTypeID"].ObjectToString()),
                        BusinessClassId = row["BusinessClassId"].ObjectToString(),
                        BusinessClassName = row["BusinessClassName"].ObjectToString(),
                        Name = row["Name"].ObjectToString(),
                        Designation = row["Designation"].ObjectToString(),
                        CPEmail = row["Email"].ObjectToString(),
                        Phone = row["Phone"].ObjectToString(),
                        AltPhone = row["AltPhone"].ObjectToString(),
                        Address1 = row["Address1"].ObjectToString(),
                        Address2 = row["Address2"].ObjectToString(),
                        City = row["City"].ObjectToString(),
                        LgaID = string.IsNullOrWhiteSpace(row["LgaID"].ObjectToString()) ? defaultIntValue : Convert.ToInt32(row["LgaID"].ObjectToString()),
                        LgaName = row["LgaName"].ObjectToString(),
                        StateName = row["StateName"].ObjectToString(),
                        StateCode = row["StateCode"].ObjectToString(),
                        CountryName = row["CountryName"].ObjectToString(),
                        Capital = row["Capital"].ObjectToString(),
                        CountryCode = row["CountryCode"].ObjectToString(),
                        ChannelCode = row["ChannelCode"].ObjectToString(),
                        StatusCode = row["StatusCode"].ObjectToString(),
                        StatusMessage = row["StatusMessage"].ObjectToString(),
                        ChannelName = row["ChannelName"].ObjectToString(),
                        BranchName = row["BranchName"].ObjectToString(),
                        RevenueOfficeID = string.IsNullOrWhiteSpace(row["RevenueOfficeID"].ObjectToString()) ? defaultIntValue : Convert.ToInt32(row["RevenueOfficeID"].ObjectToString()),
                        RevenueOfficeName = row["RevenueOfficeName"].ObjectToString(),
                    }).ToList();
                }
            }
            // A left outer join in memory: each request yields one response per matching agent
            // row, or a single "->None" response when there is none, in request order. Merchant
            // codes match without regard to case, and UTIN must equal TaxAgentTIN exactly.
            // Example: request ("ABC", "U1") matches a row ("abc", "U1") but not ("abc", "u1").
            // Each request's MerchantCode must be non-null for ToLowerInvariant.
            return request.GroupJoin(
                              agents,
                              req => new { MerchantCode = req.MerchantCode.ToLowerInvariant(), UTIN = req.UTIN },
                              agent => new { MerchantCode = agent.MerchantCode.ToLowerInvariant(), UTIN = agent.TaxAgentTIN },
                              (req, agentGroup) => new { req, agentGroup }
                          )
                          .SelectMany(
                              a => a.agentGroup.DefaultIfEmpty(),
                              (a, agent) => FetchResponse(a.req, agent))?.ToList();
        }

        /// <summary>
        /// One answer of a multiple fetch: the request's identity with its matched row, or an
        /// empty row and Source "->None" when nothing matched.
        /// </summary>
        private static RegResponse<T> FetchResponse<T>(Fetchinfo req, T row) where T : class, new()
        {
            // The new() constraint lets an unmatched request still carry a non-null T whose
            // members hold their default values.
            return new RegResponse<T>
            {
                MerchantCode = req.MerchantCode,
                UTIN = req.UTIN,
                RevenueOfficeID = req.RevenueOfficeID,
                RevenueOfficeName = req.RevenueOfficeName,
                UIN = req.UIN,
                MetaData = req.MetaData,
                CustomerTypeName = req.CustomerTypeName,
                CustomerTypeID = req.CustomerTypeID,
                Data = row ?? new T(),
                Source = row == null ? "->None" : "->API"
            };
        }

        /// <summary>
        /// Looks up one agent by UTIN and merchant code through FetchInfoUtinAgent. It returns one
        /// response for each row of the second result set, each carrying the request's identity
        /// fields.
        /// </summary>
        public async Task<List<RegResponse<RegistrationPullResponseAgent>>> FetchAgentInformationAsync(Fetchinfo request)
        {
            DataSet results = new();
            // Null default for blank numeric columns, as in the multiple fetch.
            int? defaultIntValue = default;
            using (IDbConnection connection = _dapper.GetDbconnection(_appSettings.DefaultConnection))
            {
                using (var sqlCon = new Microsoft.Data.SqlClient.SqlConnection(connection.ConnectionString))
                {
                    sqlCon.Open();
                    using (Microsoft.Data.SqlClient.SqlCommand cmd = new("FetchInfoUtinAgent", sqlCon))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // The UTIN goes in as @uti and the merchant code as @merchantCode, both as
                        // VarChar.
                        cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@uti", SqlDbType.VarChar) { Value = request.UTIN });
                        cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@merchantCode", SqlDbType.VarChar) { Value = request.MerchantCode });
                        cmd.CommandTimeout = 0;
                        using (Microsoft.Data.SqlClient.SqlDataAdapter da = new(cmd))
                        {
                            // The database work, connecting and filling the DataSet, finishes
                            // synchronously before the method reaches its first await.
                            da.Fill(results);
                        }
                    }
                }
            }
            // Only the mapping of the already loaded rows runs inside Task.Run, on a thread-pool
            // thread.
            return await Task.Run(async () =>
           {
               List<RegResponse<RegistrationPullResponseAgent>> responses = new();
               // Unlike the multiple fetch, a missing or empty second table returns an empty list
               // rather than a "->None" response.
               if (results.Tables.Count > 1 && results.Tables[1].Rows.Count > 0)
               {
                   // Every row in the second table becomes a response marked "->API". Rows are not
                   // compared against the request's UTIN here.
                   responses = results.Tables[1].AsEnumerable().Select(row => new RegResponse<RegistrationPullResponseAgent>
                   {
                       MerchantCode = request.MerchantCode,
                       UTIN = request.UTIN,
                       RevenueOfficeID = request.RevenueOfficeID,
                       RevenueOfficeName = request.RevenueOfficeName,
                       UIN = request.UIN,
                       MetaData = request.MetaData,
                       CustomerTypeName = request.CustomerTypeName,
                       CustomerTypeID = request.CustomerTypeID,
                       Source = "->API",
                       Data = new RegistrationPullResponseAgent
                       {
                           TaxAgentReferenceNumber = row["TaxAgentReferenceNumber"].ObjectToString(),
                           OrganizationName = row["OrganizationName"].ObjectToString(),
                           TaxAgentTIN = row["TaxAgentTIN"].ObjectToString(),
                           RegistrationNumber = row["RegistrationNumber"].ObjectToString(),
                           RegistrationDate = string.IsNullOrWhiteSpace(row["RegistrationDate"].ObjectToString()) ? (DateTime?)null : Convert.ToDateTime(row["RegistrationDate"].ObjectToString()),
                           MerchantCode = row["MerchantCode"].ObjectToString(),
                           LandLine = row["LandLine"].ObjectToString(),
                           MobileLine = row["MobileLine"].ObjectToString(),
                           Email = row["Email"].ObjectToString(),
                           Datecreated = Convert.ToDateTime(row["DateCreated"].ObjectToString()),
                           BusinessOwnshipID = string.IsNullOrWhiteSpace(row["BusinessOwnshipID"].ObjectToString()) ? defaultIntValue : Convert.ToInt32(row["BusinessOwnshipID"].ObjectToString()),
                           BusinessOwnshipName = row["BusinessOwnshipName"].ObjectToString(),
                           BusinessTypeName = row["BusinessTypeName"].ObjectToString(),
                           BusinessTypeID = string.IsNullOrWhiteSpace(row["BusinessTypeID"].ToString()) ? defaultIntValue : Convert.ToInt32(row["BusinessTypeID"].ObjectToString()),
                           BusinessClassId = row["BusinessClassId"].ObjectToString(),
                           BusinessClassName = row["BusinessClassName"].ObjectToString(),
                           Name = row["Name"].ObjectToString(),
                           Designation = row["Designation"].ObjectToString(),
                           CPEmail = row["Email"].ObjectToString(),
                           Phone = row["Phone"].ObjectToString(),
                           AltPhone = row["AltPhone"].ObjectToString(),
                           Address1 = row["Address1"].ObjectToString(),
                           Address2 = row["Address2"].ObjectToString(),
                           City = row["City"].ObjectToString(),
                           LgaID = string.IsNullOrWhiteSpace(row["LgaID"].ObjectToString()) ? defaultIntValue : Convert.ToInt32(row["LgaID"].ObjectToString()),
                           LgaName = row["LgaName"].ObjectToString(),
                           StateName = row["StateName"].ObjectToString(),
                           StateCode = row["StateCode"].ObjectToString(),
                           CountryName = row["CountryName"].ObjectToString(),
                           Capital = row["Capital"].ObjectToString(),
                           CountryCode = row["CountryCode"].ObjectToString(),
                           ChannelCode = row["ChannelCode"].ObjectToString(),
                           StatusCode = row["StatusCode"].ObjectToString(),
                           StatusMessage = row["StatusMessage"].ObjectToString(),
                           ChannelName = row["ChannelName"].ObjectToString(),
                           BranchName = row["BranchName"].ObjectToString(),
                           RevenueOfficeID = string.IsNullOrWhiteSpace(row["RevenueOfficeID"].ObjectToString()) ? defaultIntValue : Convert.ToInt32(row["RevenueOfficeID"].ObjectToString()),
                           RevenueOfficeName = row["RevenueOfficeName"].ObjectToString(),
                       }
                   }).ToList();
               }
               // The list is empty when the procedure found nothing, so callers should check Count
               // rather than test for null.
               return responses;
           });
        }
    }
}
