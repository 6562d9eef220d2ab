using Application;
using Application.Dtos;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Microsoft.AspNetCore.Http;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Returns the tax agents with their contact, address, business, registration and revenue office details.
        /// </summary><param name="merchantCode">Merchant code; the configured merchant code is used when none is given.</param>
        /// <returns>A response holding one page of the merchant's tax agents ordered by creation date.</returns>
        public async Task<Response<IQueryable<TaxAgentQueryResultDto>>> GetTaxAgentListAsync(string? merchantCode = null, int page = 1, int pageSize = 20, CancellationToken cancellationToken = default)
        {
            Response<IQueryable<TaxAgentQueryResultDto>> response = new();

            // ??= replaces only null. An empty string is kept and compared as given in the
            // merchant filter.
            merchantCode ??= _appSettings.MerchantCode;

            // 1. Fetch agency mappings
            var agencyMappings = await _context.Set<AgencyMap>()
                .Join(_context.Set<Agency>(),
                    am => new { am.AgencyCode, am.MerchantCode },
                    a => new { a.AgencyCode, a.MerchantCode },
                    (am, a) => new { am.BusinessTypeId, a.AgencyCode, a.AgencyName })
                .GroupBy(x => x.BusinessTypeId)
                .Select(g => new
                {
                    BusinessTypeId = g.Key,
                    Agency = g.FirstOrDefault()
                })
                .ToDictionaryAsync(x => x.BusinessTypeId, x => x.Agency, cancellationToken);

            // 2. Fetch taxagents and related entities
            var taxAgents = _context.Set<TaxAgent>().AsEnumerable()
                .GroupJoin(_context.Set<Organizatiocontact>(),
                    ta => ta.TaxAgentReferenceNumber,   // TaxAgent side of the join key
                    oc => oc.TaxAgentReferenceNumber,   // Organizatiocontact side
                    (ta, oc) => new { ta, oc = oc.FirstOrDefault() })
                .GroupJoin(_context.Set<Address>(),
                    x => x.oc != null ? x.oc.AddressID : (int?)null,
                    addr => addr.AddressID,
                    (x, addr) => new { x.ta, x.oc, addr = addr.FirstOrDefault() })
                .GroupJoin(_context.Set<ContactPerson>(),
                    x => x.ta.TaxAgentReferenceNumber,  // TaxAgent side
                    cp => cp.TaxAgentReferenceNumber,   // ContactPerson side
                    (x, cp) => new { x.ta, x.oc, x.addr, cp = cp.FirstOrDefault() })
                .GroupJoin(_context.Set<BusinessType>(),
                    x => x.ta.BusinessTypeId,
                    bt => bt.BusinessTypeId,
                    (x, bt) => new { x.ta, x.oc, x.addr, x.cp, bt = bt.FirstOrDefault() })
                .GroupJoin(_context.Set<BusinessType>(),
                    x => x.bt != null ? x.bt.BusinessClassId : (int?)null,
                    btc => btc.BusinessClassId,
                    (x, btc) => new { x.ta, x.oc, x.addr, x.cp, x.bt, btc = btc.FirstOrDefault() })
                .GroupJoin(_context.Set<RegistrationType>(),
                    x => x.ta.RegTypeCode,
                    rt => rt.RegTypeCode,
                    (x, rt) => new { x.ta, x.oc, x.addr, x.cp, x.bt, x.btc, rt = rt.FirstOrDefault() })
                .GroupJoin(_context.Set<Lga>(),
                    x => x.addr != null ? x.addr.LgaId : (int?)null,
                    lga => lga.LgaId,
                    (x, lga) => new { x.ta, x.oc, x.addr, x.cp, x.bt, x.btc, x.rt, lga = lga.FirstOrDefault() })
                .GroupJoin(_context.Set<State>(),
                    x => x.lga != null ? x.lga.StateId : (int?)null,
                    state => state.StateId,
                    (x, state) => new { x.ta, x.oc, x.addr, x.cp, x.bt, x.btc, x.rt, x.lga, state = state.FirstOrDefault() })
                .GroupJoin(_context.Set<Country>(),
                    x => x.state != null ? x.state.CountryCode : null,
                    country => country.CountryCode,
                    (x, country) => new { x.ta, x.oc, x.addr, x.cp, x.bt, x.btc, x.rt, x.lga, x.state, country = country.FirstOrDefault() })
                .GroupJoin(_context.Set<RevenueOffice>(),
                    x => new { RevenueOfficeID = x.addr != null ? x.addr.RevenueOfficeID : (int?)null, x.ta.MerchantCode },
                    ro => new { RevenueOfficeID = (int?)ro.RevenueOfficeId, ro.MerchantCode },
                    (x, ro) => new { x.ta, x.oc, x.addr, x.cp, x.bt, x.btc, x.rt, x.lga, x.state, x.country, ro = ro.FirstOrDefault() })
                .GroupJoin(_context.Set<BusinessOwnship>(),
                    x => x.ta.BusinessOwnshipId,
                    bo => bo.BusinessOwnshipID,
                    (x, bo) => new { x.ta, x.oc, x.addr, x.cp, x.bt, x.btc, x.rt, x.lga, x.state, x.country, x.ro, bo = bo.FirstOrDefault() })
                .GroupJoin(_context.Set<RegistrationChannel>(),
                    x => x.ta.ChannelCode,
                    ch => ch.ChannelCode,
                    (x, ch) => new { x.ta, x.oc, x.addr, x.cp, x.bt, x.btc, x.rt, x.lga, x.state, x.country, x.ro, x.bo, ch = ch.FirstOrDefault() })
                .Select(x => new TaxAgentQueryResultDto
                {
                    TaxAgentId = x.ta.TaxAgentId,
                    TaxAgentReferenceNumber = x.ta.TaxAgentReferenceNumber ?? "",
                    MerchantCode = x.ta.MerchantCode,
                    Datecreated = x.ta.Datecreated,
                    RevenueOfficeCode = x.ro != null ? x.ro.RevenueOfficeCode : null,
                    TaxAgentStatusCode = x.ta.TaxAgentStatusCode?.ToString() ?? "",
                    BusinessTypeName = x.bt?.BusinessTypeName,
                    BusinessClassName = x.btc?.BusinessTypeName,
                    PropertyTypeCategory = x.ta.PropertyTypeCategory,
                    RegTypeCode = x.ta.RegTypeCode,
                    RegDate = x.ta.IdregDate,
                    BusinessOwnshipName = x.bo?.BusinessOwnshipName ?? "",
                    ChannelCode = x.ch != null ? x.ch.ChannelCode : null,
                    TaxAgentTypeId = x.ta.TaxAgentTypeId,
                    BusinessOwnshipCode = x.ta.BusinessOwnshipId != null ? x.ta.BusinessOwnshipId.ToString() : null,
                    ArcpnumSameasBvn = x.ta.ArcpnumSameasTin,
                    SignatoryPhotgraph = x.ta.SignatoryPhotgraph,
                    DerivedIdphoto = x.ta.DerivedIdphoto,
                    RootIdphoto = x.ta.RootIdphoto,
                    RegRequirements = x.ta.RegRequirements ?? "",
                    Tdate = x.ta.IdregDate,
                    ParentTaxAgentRefNo = x.ta.ParentTaxAgentRefNo,
                    Tid = x.ta.TransactionId,
                    RnIncentiveFlag = x.ta.RnIncentiveFlag,
                    RnexpiryDate = x.ta.RnexpiryDate,

                    OrganizationContact = x.oc == null ? null : new OrganizationContactDto
                    {
                        TaxAgentIdType = x.oc.TaxAgentIdType,
                        OrganizationContactCategory = x.oc.OrganizationContactCategory.ToString(),
                        TaxAgentReferenceNumber = x.oc.TaxAgentReferenceNumber,
                        Title = x.oc.Title,
                        Firstname = x.oc.FirstName,
                        Middlename = x.oc.MiddleName,
                        Surname = x.oc.Surname,
                        Organizationname = x.oc.OrganizationName,
                        Mobilenumber = x.oc.MobileNumber,
                        Email = x.oc.Email,
                        Bvn = x.oc.Bvn,
                        Tin = x.oc.Tin
                    },

                    Address = x.addr == null ? null : new AddressDto
                    {
                        AddressId = x.addr.AddressID,
                        Building = x.addr.BuildingNo,
                        StreetName = x.addr.StreetName,
                        Floor = x.addr.FloorNo,
                        Area = x.addr.Area,
                        Landmark = x.addr.LandMark
                    },

                    ContactPerson = x.cp == null ? null : new ContactPersonDto
                    {
                        ContactPersonId = x.cp.ContactPersonID,
                        Name = x.cp.Name,
                        Telephone = x.cp.Telephone,
                        Email = x.cp.Email
                    },

                    BusinessType = x.bt == null ? null : new BusinessTypeDto
                    {
                        BusinessTypeId = x.bt.BusinessTypeId,
                        BusinessTypeName = x.bt.BusinessTypeName,
                        BusinessTypeDescription = x.bt.BusinessTypeDescription,
                        SbbaApproved = x.bt.ApprovedSbbaBusiness,
                        SbbaApprovalDate = x.bt.SbbaApprovalDate,
                        BusinessTypeCategory = x.bt.BusinessTypeCategory,
                    },

                    RegistrationType = x.rt == null ? null : new RegistrationTypeDto
                    {
                        RegTypeDescription = x.rt.RegTypeDescription
                    },

                    RevenueOffice = x.ro == null ? null : new RevenueOfficeListDto
                    {
                        RevenueOfficeCode = x.ro.RevenueOfficeCode,
                        RevenueOfficeName = x.ro.RevenueOfficeName,
                        OfficeGroupCode = x.ro.OfficeGroupCode,
                        ContactAddress = x.ro.ContactAddress,
                        MerchantCode = x.ro.MerchantCode,
                        LastUpdateId = x.ro.LastUpdateId,
                        LastUpdateDate = x.ro.LastUpdateDate
                    },

                    BusinessOwnship = x.bo == null ? null : new BusinessOwnshipDto
                    {
                        BusinessOwnshipCode = x.bo.BusinessOwnshipID,
                        BusinessOwnshipName = x.bo.BusinessOwnshipName,
                        MerchantCode = x.bo.MerchantCode,
                        BusinessOwnshipDescription = x.bo.BusinessOwnshipDescription,
                        ActiveFlag = x.bo.ActiveFlag,
                        CreatedBy = x.bo.CreatedBy,
                        LastUpdateId = x.bo.LastUpdateId,
                        LastUpdateDate = x.bo.LastUpdateDate
                    }
                })
                // 3. Apply filtering and ordering
                .Where(x => x.MerchantCode == merchantCode)
                .OrderBy(x => x.Datecreated)
                .Skip((page - 1) * pageSize).Take(pageSize)
                .AsQueryable();

            // Any() runs the whole pipeline. Each table is read in full and the grouped joins run
            // in memory, as EF Core cannot translate a GroupJoin that is not flattened; every row
            // is projected, and then the merchant filter, OrderBy and the page run over those
            // rows. OrderBy buffers every row before it yields the first one, so this single
            // existence check still reads and sorts the full result. Database errors show up
            // here, not where the query is built.
            response.Succeeded = taxAgents.Any();
            // The message depends only on Succeeded. An empty result still returns a non-null Data
            // that can be enumerated.
            response.Message = response.Succeeded ? "Record found." : "Record not found.";
            // Data wraps an in-memory pipeline that sits behind AsEnumerable, so it is not a
            // database query. Each time the caller enumerates it, the SQL and the projection run
            // again, and any further LINQ operators applied to it run in memory. If rows change
            // between that run and the Any() check, the two can disagree. The revenue office join
            // matches on the agent's own merchant code as well as the office id, and the merchant
            // filter keeps the agents whose own merchant code is the one asked for.
            response.Data = taxAgents;
            return response;
        }
    }
}
