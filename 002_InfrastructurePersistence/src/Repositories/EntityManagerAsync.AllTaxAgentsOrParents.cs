/*
 * Returns tax agents as TaxAgentDto lists wrapped in a Response, in one of two modes chosen by the
 * request's AllRecord flag. With AllRecord set, it runs one database query that left-joins each
 * tax agent to its business type, ownership, contact persons, organisation contacts, address, LGA
 * and revenue office, and flattens them into DTOs. Otherwise it loads only top-level parent agents
 * for the configured merchant code and maps the entities with AutoMapper. In both modes, Succeeded
 * is true only when at least one row comes back.
 */
using Application;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Requests;
using AutoMapper;
using Domain.Entities.TaxAgents;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Part of the partial EntityManagerAsync class; _context, _mapper and _appSettings are
        /// fields the class holds elsewhere. The cancellation token is passed to each database
        /// call.
        /// </summary>
        public async Task<Response<List<TaxAgentDto>>> GetAllTaxAgents(PagedRequest request, CancellationToken cancellationToken)
        {



            // A single response object is filled in by whichever branch runs and returned
            // directly.
            var response = new Response<List<TaxAgentDto>>();

           
            // AllRecord selects the fully joined listing; when it is false, control falls through
            // to the top-level-parent query.
            if (request.AllRecord)
            {

                // Each GroupJoin followed by SelectMany with DefaultIfEmpty is a LEFT OUTER JOIN,
                // so a tax agent with no matching business type, contact or address is still
                // returned, with that part null. The (int?) casts make the key types match the
                // nullable keys on the left side. Contact persons and organisation contacts are
                // one-to-many, so rows multiply: an agent with 2 contact persons and 3
                // organisation contacts yields 2 × 3 = 6 DTOs. The address, LGA and revenue office
                // joins hang off the organisation contact, so they are null when it is. In the
                // projection, a null joined row gives null members, which `?? string.Empty` turns
                // into empty strings; AdditionalAddress and City have no such fallback and can
                // stay null.
                var record = _context.TaxAgents

                              .GroupJoin(
                                  _context.BusinessTypes,
                                  taxAgent => taxAgent.BusinessTypeId,
                                  businessType => businessType.BusinessTypeId,
                                  (taxAgent, taxAgentBusTypes) => new { taxAgent, taxAgentBusTypes })
                              .SelectMany(
                                  x => x.taxAgentBusTypes.DefaultIfEmpty(),
                                  (x, taxAgentBusType) => new { x.taxAgent, taxAgentBusType })
                              .GroupJoin(
                              _context.BusinessOwnships,
                                    x => x.taxAgent.BusinessOwnshipId,
                                    businessOwnship => (int?)businessOwnship.BusinessOwnshipID,
                                    (x, taxAgentBusOwners) => new { x.taxAgent, x.taxAgentBusType, taxAgentBusOwners })
                                .SelectMany(
                                    x => x.taxAgentBusOwners.DefaultIfEmpty(),
                                    (x, taxAgentBusOwner) => new { x.taxAgent, x.taxAgentBusType, taxAgentBusOwner })
                              .GroupJoin(_context.ContactPersons,
                                    x => x.taxAgent.TaxAgentReferenceNumber,
                                    contactPerson => contactPerson.TaxAgentReferenceNumber,
                                    (x, contacts) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, contacts })
                              .SelectMany(x => x.contacts.DefaultIfEmpty(), (x, contact) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, contact })
                             .GroupJoin(_context.Organizatiocontacts,
                                    x => x.taxAgent.TaxAgentReferenceNumber,
                                    orgContact => orgContact.TaxAgentReferenceNumber,
                                    (x, orgContacts) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, x.contact, orgContacts })
                              .SelectMany(x => x.orgContacts.DefaultIfEmpty(), (x, orgContact) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, x.contact, orgContact })
                              .GroupJoin(_context.Addresss,
                                    x => x.orgContact.AddressID,
                                    address => (int?)address.AddressID,
                                    (x, addresses) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, x.contact, x.orgContact, addresses })
                             .SelectMany(x => x.addresses.DefaultIfEmpty(), (x, address) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, x.contact, x.orgContact, address })
                              .GroupJoin(_context.Lgas,
                                    x => x.address.LgaId,
                                    lga => (int?)lga.LgaId,
                                    (x, localGovts) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, x.contact, x.orgContact, x.address, localGovts })
                             .SelectMany(x => x.localGovts.DefaultIfEmpty(), (x, localGovt) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, x.contact, x.orgContact, x.address, localGovt })
                              .GroupJoin(_context.RevenueOffices,
                                    x => x.address.RevenueOfficeID,
                                    revenueOffice => (int?)revenueOffice.RevenueOfficeId,
                                    (x, revenueOffices) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, x.contact, x.orgContact, x.address, x.localGovt, revenueOffices })
                             .SelectMany(x => x.revenueOffices.DefaultIfEmpty(), (x, revenueOffice) => new { x.taxAgent, x.taxAgentBusType, x.taxAgentBusOwner, x.contact, x.orgContact, x.address, x.localGovt, revenueOffice })
                             .Select(x => new TaxAgentDto
                             {
                                 TaxAgentReferenceNumber = x.taxAgent.TaxAgentReferenceNumber,
                                 TaxAgentUtin = x.taxAgent.TaxAgentTin ?? string.Empty,
                                 OrganizationName = x.taxAgent.OrganizationName ?? string.Empty,
                                 DateCreated = x.taxAgent.Datecreated,
                                 RegistrationNumber = x.taxAgent.RegistrationNumber,
                                 RegistrationDate = x.taxAgent.RegistrationDate,
                                 Phone = x.contact.Phone ?? string.Empty,
                                 AltPhone = x.contact.AltPhone ?? string.Empty,
                                 LandLine = x.taxAgent.LandLine ?? string.Empty,
                                 MobileLine = x.taxAgent.MobileLine ?? string.Empty,
                                 Email = x.taxAgent.Email ?? string.Empty,
                                 Address = x.address.Address1 ?? string.Empty,
                                 AdditionalAddress = x.address.Address2,
                                 City = x.address.City,
                                 LgaName = x.localGovt.LgaName ?? string.Empty,
                                 BusinessTypeName = x.taxAgentBusType.BusinessTypeName ?? string.Empty,
                                 BusinessClassName = x.taxAgentBusOwner.BusinessOwnshipName ?? string.Empty,
                                 RevenueOfficeName = x.revenueOffice.RevenueOfficeName ?? string.Empty,
                                 IsParent = x.taxAgent.IsParent,
                                 IsActive = x.taxAgent.IsActive,

                                 ParentTaxAgentTin = x.taxAgent.ParentTaxAgentTin ?? string.Empty,
                                 ContactPersonDesignation = x.contact.Designation ?? string.Empty,
                                 ContactPersonName = x.contact.Name ?? string.Empty,
                                 ContactPersonEmail = x.contact.Email ?? string.Empty

                             })
                              .AsQueryable();
                // The whole joined query runs here as a single database round trip.
                var records = await record.ToListAsync(cancellationToken).ConfigureAwait(false);
                // An empty result is reported as not succeeded, not as an error; Data is still set
                // to an empty list.
                response.Succeeded = records.Any();
                response.Message = records.Any() ? "Record Retrieved Successfully" : "No Record Found!";
                // Ordering by reference number happens in memory on the materialised list, not in
                // SQL, so rows for the same agent end up adjacent.
                response.Data = records.OrderBy(x => x.TaxAgentReferenceNumber).ToList();
                return response;

            }
          // A top-level parent is an agent flagged IsParent whose ParentTaxAgentTin is null,
          // meaning it has no parent of its own. It must also belong to the merchant code from
          // application settings. An agent with IsParent true but a non-null ParentTaxAgentTin is
          // a parent nested under another and is excluded. This branch does not apply the join
          // chain.
          var topLevelParentsQuery=   _context.TaxAgents.AsQueryable().Where(x=>x.IsParent==true
            &&x.ParentTaxAgentTin ==null  
            && x.MerchantCode==_appSettings.MerchantCode);
               
            // Entities are loaded first and converted afterwards, so the mapping runs in memory
            // rather than being translated to SQL.
            var topLevelParents = await topLevelParentsQuery.ToListAsync(cancellationToken);
                // Contact, address and office fields are filled only as far as the AutoMapper
                // profile for TaxAgent to TaxAgentDto fills them; no joined tables are loaded
                // here.
                var mapped = _mapper.Map<List<TaxAgentDto>>(topLevelParents);
                // As in the other branch, an empty list gives Succeeded false and the "No Record
                // Found!" message.
                response.Succeeded = mapped.Any();
                response.Message = mapped.Any() ? "Record Retrieved Successfully" : "No Record Found!";
                response.Data = mapped;
                return response;
            


              

        }
    }
}
