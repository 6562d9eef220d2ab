/*
 * Registers a corporate tax agent. While holding a shared semaphore, CreateAgent rejects duplicate
 * registration numbers, emails and tax identifiers, and either generates a UTIN or takes the
 * caller's PayerId. It then validates the FENROTOR TIN through FenrotorValidationExtract and
 * resolves the town, LGA, revenue office and business lookups, falling back to configured values.
 * Last, it writes the agent, its address, organisation contact and contact person. Results after
 * the semaphore is taken come back as a MessageClass with StatusId 1 for success or -1 for
 * failure. Both catch blocks roll back the transaction that wraps the four inserts.
 */
using Application;
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Shared.Helpers;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        public async Task<MessageClass> CreateAgent(Application.Models.CorporatePayerRequest request, CancellationToken cancellationToken)
        {
            MessageClass response = new MessageClass();
            // The wait sits before the try, so a cancelled wait throws without reaching the
            // finally and never releases a slot it did not take; the semaphore is then held for
            // the whole method, so callers sharing it cannot interleave the duplicate checks with
            // the inserts.
            await semaphoreSlim.WaitAsync(cancellationToken);
            try
            {
                TaxAgent checkIfCacExist = null;

                if (!string.IsNullOrEmpty(request.CACRegNumber))
                {
                    // A matching RegistrationNumber ends the call before any identifier is
                    // generated; a null or empty CAC number skips this check entirely.
                    checkIfCacExist = await _context.TaxAgents.Where(x => x.RegistrationNumber == request.CACRegNumber).FirstOrDefaultAsync().ConfigureAwait(false);
                    if (checkIfCacExist != null)
                    {
                        response.StatusMessage = $"Sorry, the CAC Number {request.CACRegNumber} provided already exist in our databases. Please check and try again.";
                        response.StatusId = -1;
                        return response;
                    }
                }

                if (!string.IsNullOrEmpty(request.ContactEmail))
                {
                    TaxAgent checkEmailExist = await _context.TaxAgents.Where(x => x.Email == request.ContactEmail).FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);
                    if (checkEmailExist != null)
                    {
                        // Email already exists
                        response.StatusMessage = $"Sorry, the email {request.ContactEmail} provided already exist. Please check and try again.";
                        response.StatusId = -1;
                        return response;
                    }

                }

                string recievedGeneratedUtin = string.Empty;

                // A corporate UTIN is generated only when the caller supplies no PayerId; an empty
                // result from the generator is reported as an internal error.
                if (string.IsNullOrEmpty(request.PayerId))
                {
                    recievedGeneratedUtin = await GeneratePayerUtinAsync(Convert.ToInt32(PayerType.Corporate));

                    if (string.IsNullOrEmpty(recievedGeneratedUtin))
                    {
                        response.StatusId = -1;
                        response.StatusMessage = "We sorry! something went wrong at our end. Kindly contact support.";
                        return response;
                    }
                    // Trace: if the first UTIN collides, tryCount goes 1, 2, 3 with a fresh UTIN
                    // each time; a fourth collision makes tryCount 4 and returns the error, so at
                    // most four candidates are tried.
                    int tryCount = 0;
                    while (_context.TaxAgents.Any(x => x.TaxAgentTin == recievedGeneratedUtin) && tryCount <= 3)
                    {
                        tryCount++;
                        if (tryCount > 3)
                        {
                            response.StatusId = -1;
                            response.StatusMessage = "We sorry! something went wrong at our end. Kindly try after sometime or contact support.";
                            return response;
                        }
                        recievedGeneratedUtin = await GeneratePayerUtinAsync(Convert.ToInt32(PayerType.Corporate));
                    }
                }

                string agentTin = string.IsNullOrEmpty(request.PayerId) ? recievedGeneratedUtin : request.PayerId;

                // The chosen TIN is checked again whether supplied or generated, so a PayerId that
                // is already taken is refused here.
                if (_context.TaxAgents.Any(x => x.TaxAgentTin == agentTin))
                {
                    response.StatusId = -1;
                    response.StatusMessage = $"Sorry, this UTIN {agentTin} already exist. Kindly contact the administrator";
                    return response;
                }
                // A failed FENROTOR check returns that helper's own MessageClass unchanged, so its
                // status and message reach the caller as they are.
                MessageClass fenrotorResponse = await FenrotorValidationExtract(request.FENROTORTin, PayerType.Corporate);

                if (!fenrotorResponse.IsSuccessful)
                {
                    return fenrotorResponse;
                }

                string? platFormCode = request.PlatFormCode;
                string regTypeCode = RegistrationTypeCode.ThirtdPartyRegistration;
                int? revenueOfficeId = null;
                int? businessOwnershipIDs = null;
                int? businessTypeID = null;
                int? townId = null;
                int lgaId = 0;

                if (request.OperationalTownId is null && request.OperationalTownId == 0)
                {
                    townId = Convert.ToInt32(_appSettings.TownId);
                    lgaId = Convert.ToInt32(_appSettings.LgaId);
                }
                else
                {
                    // A town row found by id supplies both ids; for example, town 12 in LGA 4
                    // gives townId 12 and lgaId 4, while a missing row gives the configured TownId
                    // and LgaId.
                    var townInformation = await _context.Towns.Where(x => x.TownID == request.OperationalTownId).FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);
                    townId = townInformation?.TownID == null ? Convert.ToInt32(_appSettings.TownId) : townInformation.TownID;
                    lgaId = townInformation?.LgaId == null ? Convert.ToInt32(_appSettings.LgaId) : townInformation.LgaId;
                }

                // A missing platform code becomes PDMS, which then also appears in CreatedBy and
                // AppName on the agent record.
                if (string.IsNullOrEmpty(platFormCode))
                {
                    platFormCode = "PDMS";
                }
                else
                {
                    platFormCode = request.PlatFormCode;
                }

                // A blank text form of the revenue office id selects the configured default
                // office; a given id must exist under the configured merchant code or the call
                // fails.
                if (!string.IsNullOrWhiteSpace(request.RevenueOfficeId.ToString()))
                {
                    var verifyIfRevenueOfficeIDIsValid = await _context.RevenueOffices.AnyAsync(x => x.RevenueOfficeId == int.Parse(request.RevenueOfficeId.ToString()) && x.MerchantCode == _appSettings.MerchantCode);
                    if (!verifyIfRevenueOfficeIDIsValid)
                    {
                        response.StatusId = -1;
                        response.StatusMessage = $"Sorry, the provided revenue office is not valid. Kindly contact the administrator";
                        return response;
                    }

                    revenueOfficeId = int.Parse(request.RevenueOfficeId.ToString());
                }
                else
                {
                    revenueOfficeId = int.Parse(_appSettings.DefaultRevenueOfficeId);

                }

                // Zero is treated like null, so BusinessTypeId 0 is stored as null while 5 is
                // stored as 5; the ownership id below follows the same rule.
                if (request.BusinessTypeId == 0 || request.BusinessTypeId == null)
                {
                    businessTypeID = null;
                }
                else
                {
                    businessTypeID = request.BusinessTypeId;
                }

                if (request.BusinessOwnshipID == 0 || request.BusinessOwnshipID == null)
                {
                    businessOwnershipIDs = null;
                }
                else
                {
                    businessOwnershipIDs = request.BusinessOwnshipID;
                }

                // The company name is checked only after every earlier lookup, so a request with
                // no name still passes through the duplicate and FENROTOR checks before it is
                // refused.
                if (!string.IsNullOrEmpty(request.CompanyName))
                {
                    // The reference number comes from a fresh GUID with hyphens removed and
                    // lowercased, and it is the key that the organisation contact and contact
                    // person use to point at this agent.
                    string taxAgentId = SessionNullChecker.ObjectToString(Guid.NewGuid()).Replace("-", "").ToLowerInvariant();
                    var insertTaxAgentVal = new RegisterEmployerReturnsDto()
                    {
                        TaxAgentTIN = agentTin,
                        TaxAgentReferenceNumber = taxAgentId.Trim(),
                        OrganizationName = request.CompanyName.ToUpperInvariant(),
                        RegistrationNumber = request.CACRegNumber,
                        CACRegDate = request.CACRegDate,
                        BusinessTypeID = businessTypeID,
                        BusinessOwnshipID = businessOwnershipIDs,
                        MerchantCode = _appSettings.MerchantCode,
                        Email = request.ContactEmail?.ToLowerInvariant(),
                        CreatedBy = $"{platFormCode.ToUpperInvariant()} Thru PDMS Service.",
                        IsPramary = true,
                        AppName = platFormCode,
                        RegTypeCode = regTypeCode,
                        ChannelCode = string.IsNullOrEmpty(request.ChannelCode) ? _appSettings.ChannelCode : request.ChannelCode,
                        FENROTORTin = request.FENROTORTin
                    };

                    TaxAgent taxAgentMapped = _mapper.Map<TaxAgent>(insertTaxAgentVal);
                    // The agent, its address, organisation contact and contact person are saved in
                    // one transaction under the context's execution strategy, so a failed later
                    // save leaves no agent row behind.
                    await _context.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
                    {
                        await _context.BeginTransactionAsync(cancellationToken);
                        _context.TaxAgents.Add(taxAgentMapped);
                        // The agent is saved before its dependents so that its row exists before
                        // the organisation contact and contact person refer to its reference
                        // number.
                        await _context.SaveChangeAsync(cancellationToken);

                        string refNo = taxAgentMapped.TaxAgentReferenceNumber;

                        // The LGA and town are defaulted again from settings when still 0 or null,
                        // so the address always receives a value for both.
                        var addressVal = new RegisterEmployerReturnsDto()
                        {
                            Address1 = request.CompanyAddress.ToUpperInvariant(),
                            Phone = request.ContactPhoneNo.ToUpperInvariant(),
                            LgaId = (lgaId == 0 ? Convert.ToInt32(_appSettings.LgaId) : lgaId),
                            RevenueOfficeID = revenueOfficeId,
                            PostalAddress = request.CompanyAddress,
                            TownID = townId == null ? Convert.ToInt32(_appSettings.TownId) : townId
                        };

                        var addNewAddress = _mapper.Map<Address>(addressVal);
                        _context.Addresss.Add(addNewAddress);
                        // AddressID is read only after this save, so that a key generated by the
                        // store is populated before the organisation contact uses it.
                        await _context.SaveChangeAsync(cancellationToken);

                        int addressID = addNewAddress.AddressID;

                        var organizationContact = new RegisterEmployerReturnsDto()
                        {
                            AddressID = addressID,
                            TaxAgentReferenceNumber = refNo
                        };

                        var insertOrganizationContact = _mapper.Map<Organizatiocontact>(organizationContact);
                        _context.Organizatiocontacts.Add(insertOrganizationContact);
                        await _context.SaveChangeAsync(cancellationToken);

                        var contactPerson = new RegisterEmployerReturnsDto()
                        {
                            TaxAgentReferenceNumber = refNo,
                            Phone = request.ContactPhoneNo,
                            Email = request.ContactEmail?.ToLowerInvariant(),
                            Name = request.ContactName.ToUpperInvariant(),
                            Designation = request.Designation.ToUpperInvariant(),
                        };

                        var insertContactPerson = _mapper.Map<ContactPerson>(contactPerson);
                        _context.ContactPersons.Add(insertContactPerson);

                        await _context.SaveChangeAsync(cancellationToken);
                        // The commit comes only after all four saves succeed; an exception from
                        // any of them skips it and reaches a catch block that rolls back.
                        await _context.CommitTransactionAsync(cancellationToken);
                    });

                    // On success the message carries the generated UTIN, which is empty when the
                    // caller supplied its own PayerId.
                    response.StatusMessage = recievedGeneratedUtin;
                    response.StatusId = 1;
                }
                else
                {
                    response.StatusMessage = "Please enter valid Organization Name/Corporate Name/Company Name";
                    response.StatusId = -1;
                }
              
                return response;
            }
            catch (DbUpdateConcurrencyException ex)
            {
                // CancellationToken.None lets the rollback finish even when the caller's token is
                // what caused the failure.
                await _context.RollbackTransactionAsync(CancellationToken.None);
                string error = ex.Output();
                response.StatusId = -1;
                response.StatusMessage = error ?? "";
                return response;
            }
            catch (Exception ex)
            {
                await _context.RollbackTransactionAsync(CancellationToken.None);
                ex.Output();
                response.StatusId = -1;
                // Only the inner exception's message is returned, and it is empty when there is no
                // inner exception.
                response.StatusMessage = ex.InnerException?.Message ?? "";
                return response;

            }
            finally
            {
                // Runs on every path that entered the try, including the early validation returns,
                // so the semaphore is not left held.
                semaphoreSlim.Release();
            }

        }

    }
}
