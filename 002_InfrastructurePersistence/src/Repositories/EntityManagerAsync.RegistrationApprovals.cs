/*
 * Runs the registration workflow against the shared database context: it creates corporate
 * tax-agent registrations, approves, creates or rejects individual taxpayer registrations held in
 * TaxpayerTemp, detaches employees from agents, updates a payer's tax ID after an OTP check, and
 * answers lookups by email or phone. Most write paths run inside an EF Core execution strategy, so
 * a transient failure re-invokes the whole delegate, and several also serialize on the shared
 * semaphoreSlim field. Outcomes are reported through MessageClass (StatusId 1 or -1) or Response
 * (Succeeded and Message) rather than thrown. The two concurrency catch blocks are the exception:
 * they rethrow as InvalidOperationException.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Dtos.TaxPayer;
using Application.Enums;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using AutoMapper;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;


namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Creates an inactive tax agent from a self-service corporate registration, one caller at
        /// a time under semaphoreSlim. The steps run in this order: reject a duplicate RCC number
        /// or email, obtain an unused UTIN, resolve town and LGA from the pending AdhocReg or fall
        /// back to app settings, apply defaults, and validate the FENROTOR TIN. Only then does it
        /// insert the agent, its address, the organization-contact link and the contact person, and
        /// delete the pending AdhocReg. StatusId 1 is set only after every save has succeeded.
        /// </summary>
        public async Task<MessageClass> ProcessCorporateRegistrationSelfServiceAsync(RegisterAgentParameters registerAgentParameters,
             CancellationToken cancellationToken)
        {
            MessageClass messageClass = new MessageClass();

            // The wait comes before the try on purpose. If cancellation throws while waiting, the
            // finally block does not run, so it never releases a slot that this call did not take.
            await semaphoreSlim.WaitAsync(cancellationToken);
            try
            {
                //First check if RCC number already exist in a database
                if (!string.IsNullOrEmpty(registerAgentParameters.RccNo))
                {
                    // The duplicate check runs only when an RCC number is supplied, so agents with
                    // an empty registration number are not compared with each other. The match is
                    // exact string equality against RegistrationNumber.
                    var employerRccNoExist = await _context.TaxAgents.Where(x => x.RegistrationNumber == registerAgentParameters.RccNo)
                        .FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);

                    if (employerRccNoExist != null)
                    {
                        messageClass.StatusMessage = "Sorry, the CAC " + registerAgentParameters.RccNo  + " Number provided already exist in our databases. Please check and try again.";
                        messageClass.StatusId = -1;
                        return messageClass;
                    }
                }
                // The email is compared by exact equality with the stored TaxAgents.Email. A blank
                // ContactEmail skips the check, but it still fails later when it is lowercased for
                // the insert.
                if (!string.IsNullOrEmpty(registerAgentParameters.ContactEmail))
                {
                    var employerEmailExist = await _context.TaxAgents.Where(x => x.Email == registerAgentParameters.ContactEmail)
                    .FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);

                    if (employerEmailExist != null)
                    {
                        messageClass.StatusMessage = "Sorry, the email " + registerAgentParameters.ContactEmail + " provided already exist in our database. Please check and try again.";
                        messageClass.StatusId = -1;
                        return messageClass;
                    }
                }
                
                // A null or empty UTIN from the generator is treated as the service being
                // unavailable, and the method stops before any database write.
                var recievedGeneratedUtin = await GeneratePayerUtinAsync((int)PayerType.TaxAgent);
                if (string.IsNullOrEmpty(recievedGeneratedUtin))
                {
                    messageClass.StatusId = -1;
                    messageClass.StatusMessage = "Generate Utin Service is down; Unable to generate Utin Please check the service.";
                    return messageClass;
                }

                //We need to confirm if the generated UTIN already exist in the taxagent table or not
                //So that we can regenerate and use new one.
                var taxAgentUtinResult = _context.TaxAgents.Any(x => x.TaxAgentTin == recievedGeneratedUtin);
                // Counts regenerations. Trace: the first UTIN is taken, so i becomes 1 and a new
                // one is generated; if that is also taken, i becomes 2 and then 3, each followed
                // by a regeneration. When the fourth candidate is still taken, i becomes 4, which
                // exceeds 3, and the call fails. At most four candidates are therefore tried.
                int i = 0;
                while (taxAgentUtinResult)
                {
                    //We regenerate, but if it still returns true more than 3times we stop and return a message . 
                    if (++i > 3)
                    {
                        messageClass.StatusId = -1;
                        messageClass.StatusMessage = "We are sorry! something went wrong at our end. Kindly try after sometime or contact support.";
                        return messageClass;
                    }
                    recievedGeneratedUtin = await GeneratePayerUtinAsync((int)PayerType.TaxAgent);
                    taxAgentUtinResult = _context.TaxAgents.Any(x => x.TaxAgentTin == recievedGeneratedUtin);
                }

                var platFormName = registerAgentParameters.PlatFormName;
                var regTypeCode = registerAgentParameters.RegTypeCode;
                int? revenueOfficeID = registerAgentParameters.RevenueOfficeID;
                int? businessTypeId = registerAgentParameters.BusinessTypeId;
                int? businessOwnshipID = registerAgentParameters.BusinesOwnerShipID;
                // townId and lgaId start unset, but every branch below assigns both, so they
                // always hold a value before the address insert.
                int? townId = null;
                var lgaId = 0;

                // The pending ad-hoc registration is looked up here, both to supply location data
                // and because the same instance is deleted at the end of the save sequence.
                var pendingRegistrationResult = await _context.AdhocRegs.Where(x => x.AdhocRegID == registerAgentParameters.AdhocRegID)
                    .FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);

                if (pendingRegistrationResult is not null)
                {
                    // The LGA must match both the state and the LGA id recorded on the pending
                    // registration. A mismatch on either falls back to the configured defaults.
                    var lgaResult = await _context.Lgas.Where(x => x.StateId == pendingRegistrationResult.StateId && x.LgaId == pendingRegistrationResult.LgaId)
                          .FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);

                    if (lgaResult is not null)
                    {
                        // Takes the first town the database returns for that LGA. No ordering is
                        // applied, so for an LGA with several towns the chosen town is whichever
                        // row comes back first.
                        var townResult = await _context.Towns.Where(x => x.LgaId == lgaResult.LgaId)
                           .FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);

                        if (townResult is not null)
                        {
                            townId = townResult.TownID;
                            lgaId = lgaResult.LgaId;
                        }
                        else //Lga does not have a matching town, so we use the default townid & lgaid
                        {
                            townId = Convert.ToInt32(_appSettings.TownId);
                            lgaId = Convert.ToInt32(_appSettings.LgaId);
                        }

                    }
                    else // Lga does not have a matching townid & lgaid, so we use the default townid & lgaid
                    {
                        townId = Convert.ToInt32(_appSettings.TownId);
                        lgaId = Convert.ToInt32(_appSettings.LgaId);
                    }


                }
                else
                {
                    // With no pending registration for AdhocRegID, the town and LGA come from app
                    // settings, in the same way as the two fallback branches above.
                    townId = Convert.ToInt32(_appSettings.TownId);
                    lgaId = Convert.ToInt32(_appSettings.LgaId);
                }


                // An empty platform name becomes a fixed label. That label then feeds both AppName
                // and the CreatedBy text built for the agent row.
                if (string.IsNullOrEmpty(platFormName))
                {
                    platFormName = "Payer Reg. Service (Revenue Companion)";
                }
                else
                {
                    platFormName = registerAgentParameters.PlatFormName;
                }

                // A missing registration type code defaults to RegistrationTypeCode.AdHoc.
                if (string.IsNullOrEmpty(regTypeCode))
                {
                    regTypeCode = RegistrationTypeCode.AdHoc;
                }
                else
                {
                    regTypeCode = registerAgentParameters.RegTypeCode;
                }

                // Zero is treated the same as no value. For example, RevenueOfficeID = 0 is
                // replaced by DefaultRevenueOfficeId from settings, while 7 is kept.
                if (revenueOfficeID == 0 || !revenueOfficeID.HasValue)
                {
                    revenueOfficeID = Convert.ToInt32(_appSettings.DefaultRevenueOfficeId);
                }
                else
                {
                    revenueOfficeID = registerAgentParameters.RevenueOfficeID;
                }


                // Zero is normalized to null here, so the agent row stores no business type
                // instead of an id of 0. The ownership id below follows the same rule.
                if (businessTypeId == 0 || !businessTypeId.HasValue)
                {
                    businessTypeId = null;
                }
                else
                {
                    businessTypeId = registerAgentParameters.BusinessTypeId;
                }

                if (businessOwnshipID == 0 || !businessOwnshipID.HasValue)
                {
                    businessOwnshipID = null;
                }
                else
                {
                    businessOwnshipID = registerAgentParameters.BusinesOwnerShipID;
                }

                // A blank FENROTOR TIN passes. A malformed or rejected one returns the validator's
                // MessageClass unchanged, and nothing has been written yet. The UTIN generated
                // above is then simply not used.
                var fenrotorInvalid = await FenrotorValidationExtract(registerAgentParameters.FENROTORTin, PayerType.TaxAgent);
                if (!fenrotorInvalid.IsSuccessful)
                {
                    return fenrotorInvalid;
                }

                // A corporate name is required for the insert. Without one, the method returns
                // StatusId -1 and writes nothing.
                if (!string.IsNullOrEmpty(registerAgentParameters.CorporateName))
                {
                    //First I will generate reference number for registering employer.
                    String referenceNumber = SessionNullChecker.ObjectToString(Guid.NewGuid()).Replace("-", "").ToLowerInvariant();

                    // The reference number from the new GUID text becomes the key that links the
                    // address-contact and contact-person rows to this agent. The name is stored in
                    // upper case, the email in lower case, and IsActive is false, so the agent
                    // starts inactive. A null ContactEmail or CreatedBy throws here and ends in
                    // the general catch.
                    var newEmployerObjects = new RegisterEmployerReturnsDto
                    {
                        TaxAgentTIN = recievedGeneratedUtin,
                        TaxAgentReferenceNumber = referenceNumber.Trim(),
                        OrganizationName = registerAgentParameters.CorporateName.ToUpperInvariant(),
                        RegistrationNumber = registerAgentParameters.RccNo,
                        BusinessTypeID = businessTypeId,
                        BusinessOwnshipID = businessOwnshipID,
                        MerchantCode = _appSettings.MerchantCode,
                        Email = registerAgentParameters.ContactEmail.ToLowerInvariant(),
                        CreatedBy = registerAgentParameters.CreatedBy.ToLowerInvariant() + " Tru " + platFormName + " Portal.",
                        IsPramary = true,
                        AppName = platFormName,
                        Abbrev = registerAgentParameters.AbrevName,
                        BranchName = registerAgentParameters.BranchName,
                        RegTypeCode = regTypeCode,
                        ChannelCode = registerAgentParameters.ChannelCode,
                        IsActive = false,
                        FENROTORTin = registerAgentParameters.FENROTORTin
                    };

                    // The whole insert sequence runs as one delegate under the provider's retry
                    // policy. On a transient failure the delegate is invoked again from its first
                    // statement.
                    var executionStrategy = _context.Database.CreateExecutionStrategy();
                    await executionStrategy.ExecuteAsync(async () =>
                    {
                        // The agent is saved first, so its reference number is stored before any
                        // dependent row refers to it.
                        var registerEmployer = _mapper.Map<TaxAgent>(newEmployerObjects);
                        _context.TaxAgents.Add(registerEmployer);
                        await _context.SaveChangesAsync(cancellationToken);
                        // The reference number is read back from the saved entity, and the
                        // dependent DTOs below reuse it.
                        var lastSavedTaxAgentReferenceNumber = registerEmployer.TaxAgentReferenceNumber;

                        // The same DTO type is reused with only the address fields filled in, then
                        // mapped to an Address entity.
                        var Registeraddress = new RegisterEmployerReturnsDto
                        {
                            Address1 = registerAgentParameters.CompanyAddress.ToUpperInvariant(),
                            Phone = registerAgentParameters.ContactPhoneNo.ToUpperInvariant(),
                            LgaId = lgaId,
                            RevenueOfficeID = revenueOfficeID,
                            PostalAddress = registerAgentParameters.PostalAddress,
                            TownID = townId
                        };

                        // The address is saved on its own so that its AddressID can be read after
                        // the save and placed on the link row.
                        var registerEmployerAddress = _mapper.Map<Address>(Registeraddress);
                        _context.Addresss.Add(registerEmployerAddress);
                        await _context.SaveChangesAsync(cancellationToken);

                        var employerAddress = new RegisterEmployerReturnsDto
                        {
                            AddressID = registerEmployerAddress.AddressID,
                            TaxAgentReferenceNumber = lastSavedTaxAgentReferenceNumber
                        };

                        // The link row pairs the agent reference number with the address id saved
                        // just before it.
                        var organizatiocontact = _mapper.Map<Organizatiocontact>(employerAddress);
                        _context.Organizatiocontacts.Add(organizatiocontact);
                        await _context.SaveChangesAsync(cancellationToken);

                        // The contact person also gets a lowercased email and an uppercased name,
                        // matching the agent row.
                        var contactPerson = new RegisterEmployerReturnsDto
                        {
                            TaxAgentReferenceNumber = lastSavedTaxAgentReferenceNumber,
                            Phone = registerAgentParameters.ContactPhoneNo,
                            Email = registerAgentParameters.ContactEmail.ToLowerInvariant(),
                            Name = registerAgentParameters.ContactName.ToUpperInvariant(),
                            Designation = registerAgentParameters.Designation
                        };

                        var contactPersonEmployer = _mapper.Map<ContactPerson>(contactPerson);
                        _context.ContactPersons.Add(contactPersonEmployer);
                        await _context.SaveChangesAsync(cancellationToken);

                        // The pending ad-hoc registration is deleted only when one was found. It
                        // is the last write in the sequence.
                        if (pendingRegistrationResult is not null)
                        {
                            _context.Remove(pendingRegistrationResult);
                            await _context.SaveChangesAsync();

                        }

                        // Success is reported only after every save in the delegate has completed.
                        // The message includes the generated UTIN.
                        messageClass.StatusMessage = "Registration is successful. Your S-TIN is " + recievedGeneratedUtin + " and confirmation mail sent to the mail you provided during registration. Thanks.";
                        messageClass.StatusId = 1;

                    });

                }
                else
                {
                    // This is the only failure returned after the FENROTOR check that leaves the
                    // database untouched.
                    messageClass.StatusMessage = "Please enter valid Organization Name or Corporate Name.";
                    messageClass.StatusId = -1;
                }

            }
            catch (DbUpdateConcurrencyException ex)
            {
                // The message is recorded on messageClass, but the exception is rethrown as
                // InvalidOperationException, so the caller receives the exception and not this
                // object.
                var message = ExceptionExtensions.Output(ex);
                messageClass.StatusId = -1;
                messageClass.StatusMessage = message ?? "";
                throw new InvalidOperationException(
                    $"DbUpdateConcurrencyException occurred while doing password reset. {ex.Message}");
            }
            catch (Exception e)
            {
                // Any other failure, including cancellation and errors from the setting
                // conversions, is returned as StatusId -1. The text comes from
                // ExceptionExtensions.Output, or is empty when that returns null.
                var errorLog = ExceptionExtensions.Output(e);
                messageClass.StatusId = -1;
                messageClass.StatusMessage = errorLog ?? "";

                return messageClass;
            }
            finally
            {
                // Pairs with the wait taken before the try, including on the early duplicate, UTIN
                // and FENROTOR returns.
                semaphoreSlim.Release();
            }
           
            // Reached after a successful registration or after the missing-corporate-name case.
            return messageClass;
        }

        /// <summary>
        /// Rejects a pending tax-agent registration by deleting its AdhocReg row, identified only
        /// by AdhocRegID. It does not read the row first, and it does not take the semaphore.
        /// </summary>
        public async Task<MessageClass> DisapproveTaxAgentRegistration(DisapproveTaxAgentRegistrationCommand taxAgentRegistrationCommand, CancellationToken cancellationToken)
        {

            MessageClass messageClass = new MessageClass();

            try
            {
                // A stub entity with only the key set is enough for EF Core to issue the delete by
                // primary key.
                var adHocReg = new AdhocReg
                {
                    AdhocRegID = taxAgentRegistrationCommand.AdhocRegID
                };
                _context.Remove(adHocReg);
               
                var addResult = await _context.SaveChangesAsync();
                // SaveChangesAsync returns the number of affected rows, so any positive count
                // means the delete took place.
                if (addResult > 0)
                {
                    messageClass.StatusMessage = "Transaction is successful";
                    messageClass.StatusId = 1;
                }
                else
                {
                    messageClass.StatusMessage = "Transaction Unsuccessful";
                    messageClass.StatusId = -1;
                }

            }
            catch (Exception e)
            {
                // Failures from the delete, such as EF Core reporting that no row matched, end
                // here as StatusId -1 with the text from ExceptionExtensions.Output.
                var errorLog = ExceptionExtensions.Output(e);
                messageClass.StatusId = -1;
                messageClass.StatusMessage = errorLog ?? "";

                return messageClass;
            }
            return messageClass;
        }

        /// <summary>
        /// Detaches an individual taxpayer from its tax agent and records the delisting. The
        /// taxpayer is found by UTIN within the configured merchant, its agent reference is cleared
        /// and saved, and then a DelistedEmployeeRecord is written. StatusId 1 is set only when
        /// that record saves at least one row; otherwise the values of a fresh MessageClass are
        /// returned.
        /// </summary>
        public async Task<MessageClass> RemoveTaxAgentRegistration(RemoveTaxAgentRegistrationCommand taxAgentRegistrationCommand, CancellationToken cancellationToken)
        {
            MessageClass messageClass = new MessageClass();
            // This placeholder instance is replaced by the query result on the next line.
            Taxpayer taxpayer = new Taxpayer();
            try
            {
                // The lookup is scoped to the configured merchant code, so a UTIN that belongs to
                // another merchant is reported as not found.
                taxpayer = await _context.Taxpayers.Where(x => x.PayerUtin == taxAgentRegistrationCommand.registerPayerUtin && x.MerchantCode == _appSettings.MerchantCode).FirstOrDefaultAsync(cancellationToken);

                if (taxpayer == null)
                {
                    messageClass.StatusId = -1;
                    messageClass.StatusMessage = "Opps! Unable to find a matching record with this payer in our database. Thanks.";
                    messageClass.RecordResponseObject = messageClass.StatusMessage;
                    return messageClass;
                }

                // The update only proceeds when the matched row carries a non-empty UTIN.
                if (taxpayer != null && !string.IsNullOrEmpty(taxpayer.PayerUtin))
                {
                    // The detachment is committed by a synchronous save before the delist record
                    // is written, so it remains in place even if the later save fails.
                    taxpayer.TaxAgentReferenceNumber = null;

                    _context.Update(taxpayer);
                    _context.SaveChanges();

                    var delistMessage = await SaveDelistedEmployeeRecord(taxAgentRegistrationCommand);
                    if (delistMessage == true)
                    {
                        messageClass.StatusMessage = "Transaction Successful.";
                        messageClass.StatusId = 1;
                    }
                }
            }

            catch (DbUpdateConcurrencyException ex)
            {
                // Concurrency conflicts are rethrown with the full exception message instead of
                // being returned.
                throw new InvalidOperationException(
                $"DbUpdateConcurrencyException occurred while doing password reset. {ex.GetFullMessage()}");
            }
            catch (Exception ex)
            {
                // Other failures are logged, and the raw exception message is returned both as
                // StatusMessage and as RecordResponseObject.
                var errorLog = ExceptionExtensions.Output(ex);
                _logger.LogError(errorLog, "failed");

                messageClass.StatusId = -1;
                messageClass.StatusMessage = ex.Message;
                messageClass.RecordResponseObject = messageClass.StatusMessage;
            }

            return messageClass;
        }

        /// <summary>
        /// Writes an audit row stamped with the current UTC time, the removing agent's reference
        /// number, the reason and the payer's UTIN. It returns true when the save reports at least
        /// one affected row. That count covers every pending change tracked by the context, not
        /// only this row.
        /// </summary>
        private async Task<bool> SaveDelistedEmployeeRecord(RemoveTaxAgentRegistrationCommand request)
        {
            var timeDelisted = DateTime.UtcNow;
            var delistRecord = new DelistedEmployeeRecord
            {
                DateDelisted = timeDelisted,
                DelistedByAgentRefNumber = request.taxAgentReferenceNumber,
                ReasonForDelisting = request.reasonForRemoval,
                PayerUtin = request.registerPayerUtin
            };
            await _context.DelistedEmployeeRecords.AddAsync(delistRecord);

            var returnValue = await _context.SaveChangesAsync();

            if (returnValue > 0)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Checks a FENROTOR TIN before registration. A null, empty or whitespace TIN is accepted
        /// with StatusId 1, because the field is optional. Any other value must first pass a local
        /// format check and then the remote validation. Either failure returns StatusId -1 with a
        /// message that quotes the TIN.
        /// </summary>
        private async Task<MessageClass> FenrotorValidationExtract(string fenrotorTin, PayerType payerType)
        {
            MessageClass messageClass = new MessageClass
            {
                StatusId = 1
            };
            if (!string.IsNullOrWhiteSpace(fenrotorTin))
            {
                // The format check requires 10 characters after trimming, and the value must parse
                // as a long. For example, "0123456789" passes to the remote check, while
                // "123456789" (9 characters) and "12345A6789" fail here without a remote call.
                if (fenrotorTin.Trim().Length == 10 && long.TryParse(fenrotorTin, out long n))
                {
                    // A partial validation: no names are sent, and IsFullValidation is false,
                    // unlike the individual-payer paths that pass names with full validation.
                    var validateFenrotor = await ValidatePayerFENROTORTinAsync(new ValidateFenrotorTinDto()
                    {
                        PayerType = payerType,
                        FENROTOR = fenrotorTin,
                        IsFullValidation = false
                    });

                    if (validateFenrotor.Succeeded)
                    {
                        messageClass.StatusId = 1;
                    }
                    else
                    {
                        messageClass.StatusMessage = "Invalid FenrotorTin " + fenrotorTin + " supplied";
                        messageClass.StatusId = -1;
                    }
                }
                else
                {
                    messageClass.StatusMessage = "Invalid FenrotorTin " + fenrotorTin + " supplied";
                    messageClass.StatusId = -1;
                }
            }
            else
            {
                messageClass.StatusId = 1;
            }

            return messageClass;
        }

        /// <summary>
        /// Approves a pending individual registration found by trimmed email. It checks that the
        /// UTIN is unused within the merchant and that the FENROTOR TIN is on no taxpayer, records
        /// the UTIN on the pending row, and validates the TIN together with the pending names. It
        /// then inserts the taxpayer, its address and a telephone row. The pending TaxpayerTemp row
        /// is left in place. There is no try/catch, so exceptions reach the caller, and the
        /// semaphore is not used.
        /// </summary>
        public async Task<Response<RegistrationResponseDto>> ApproveIndividualPayerRegistrationAsync(ApproveTaxPayerRegistrationCommand request, CancellationToken cancellationToken)
        {
            Response<RegistrationResponseDto> response = new Response<RegistrationResponseDto>();

            var executionStrategy = _context.Database.CreateExecutionStrategy();
            await executionStrategy.ExecuteAsync(async () =>
            {
                //Check if utin already exist on the tax payer?
                var pendingTaxPayer = await _context.TaxpayerTemp.
            Where(x => x.EmailAddress.Trim() == request.ContactEmail.Trim()).FirstOrDefaultAsync(cancellationToken);
                // When the email matches no pending row, only Message is set, and Succeeded keeps
                // the default of a new Response.
                if (pendingTaxPayer is null)
                {
                    response.Message = "Record not found for provided email address " + request.ContactEmail + ".";
                }
                else
                {
                    // The UTIN must be unused within the configured merchant before approval
                    // continues.
                    var searchPayerUtinFilter = await _context.Taxpayers.Where(x => x.PayerUtin == request.PayerUtin.Trim() && x.MerchantCode == _appSettings.MerchantCode).FirstOrDefaultAsync(cancellationToken);
                    //No record found for utin so we continue

                    if (searchPayerUtinFilter == null)
                    {
                        //Check if employee id or FenrotorTin already exist in the taxpayer table?
                        var staffEmployerIdExtraResult = _context.Taxpayers.Where(x => x.FENROTORTin != null &&  x.FENROTORTin.Trim() == request.FENROTORTin.Trim()).FirstOrDefault();
                        // A taxpayer whose FENROTOR TIN equals the requested one, after trimming
                        // both sides, blocks the approval.
                        if (staffEmployerIdExtraResult is null)
                        {

                            EmployeeCreatedReturnDto validateIndResponseResult;

                            // This save runs before the FENROTOR validation below. The UTIN
                            // therefore stays recorded on the pending row even if validation then
                            // stops the approval. Because the helper's query returns the instance
                            // the context already tracks, pendingTaxPayer sees the change.
                            var tinValidationResponse =
                                 await UpdateTinAgainstIndividualPayer(pendingTaxPayer.EmailAddress, request.PayerUtin);


                            // validateIndResponseResult only carries the helper's message into the
                            // response.
                            if (!tinValidationResponse.Succeeded)
                            {
                                validateIndResponseResult = new EmployeeCreatedReturnDto
                                {
                                    Valid = 0,
                                    Message = tinValidationResponse.Message
                                };

                                response.Message = validateIndResponseResult.Message;

                                response.Succeeded = tinValidationResponse.Succeeded;

                                // Returning from the lambda ends the execution-strategy delegate;
                                // the method then returns the response as it stands.
                                return;
                            }
                            var validateResult = await ValidatePayerFENROTORTinAsync(new ValidateFenrotorTinDto()
                            {
                                PayerType = PayerType.Individual,
                                FENROTOR = pendingTaxPayer.EmployeeFENROTORTin,
                                FirstName = pendingTaxPayer.FirstName,
                                LastName = pendingTaxPayer.Surname,
                                OtherName =  pendingTaxPayer.OtherName,
                                IsFullValidation = true
                            });

                            if (!validateResult.Succeeded)
                            {
                                // A failure whose message contains "difference" is treated as a
                                // name mismatch and does not stop the approval. The names returned
                                // by the validator overwrite the pending row's names, so the new
                                // taxpayer is created with those names. Any other failure stops
                                // the approval.
                                if (validateResult.Message.Contains("difference"))
                                {
                                    pendingTaxPayer.FirstName = validateResult.Data.First_Name;
                                    pendingTaxPayer.Surname = validateResult.Data.Last_Name; ;
                                    pendingTaxPayer.OtherName = validateResult.Data.Middle_Name;
                                }
                                else
                                {
                                    response.Succeeded = validateResult.Succeeded;
                                    response.Message = validateResult.Message;

                                    return;
                                }

                            }

                            // AutoMapper copies the pending row's fields; the lines after it
                            // override the UTIN, merchant and revenue office, and zero the
                            // additional-employer location ids.
                            var taxPayer = _mapper.Map<Taxpayer>(pendingTaxPayer);

                            taxPayer.PayerUtin = request.PayerUtin.Trim();
                            taxPayer.MerchantCode = _appSettings.MerchantCode;
                            taxPayer.RevenueOfficeId = Convert.ToInt32(_appSettings.DefaultRevenueOfficeId);
                            taxPayer.AdditionEmployerAddressId = 0;
                            taxPayer.AdditionEmployerDistrictId = 0;
                            taxPayer.AdditionEmployerLgaid = 0;
                            taxPayer.AdditionEmployerStreetId = 0;
                            taxPayer.AdditionEmployerTownId = 0;

                            var result = _context.Taxpayers.Add(taxPayer);

                            var message = new MessageClass();

                            if (result is not null)
                            {
                                // The address takes the reference number produced by the mapping,
                                // the LGA, CityOfResidence as the town and CountryOfBirth as the
                                // country. Its revenue office is fixed at 1, whereas the taxpayer
                                // uses the configured default office.
                                var addressResult = new Address()
                                {
                                    TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                                    Address1 = SessionNullChecker.ObjectToString(pendingTaxPayer.Address1),
                                    Email = SessionNullChecker.ObjectToString(pendingTaxPayer.EmailAddress),
                                    LgaId = pendingTaxPayer.LgaId,
                                    StreetId = 0,
                                    TownID = pendingTaxPayer.CityOfResidence,
                                    CountryId = pendingTaxPayer.CountryOfBirth,
                                    Phone = pendingTaxPayer.MobileNo,
                                    PostalAddress = pendingTaxPayer.Address1,
                                    RevenueOfficeID = 1
                                };

                                _context.Addresss.Add(addressResult);
                                message.StatusId = 1;
                            }
                            else
                            {
                                message.StatusId = -1;
                            }

                            // A single save inserts the taxpayer and its address together.
                            await _context.SaveChangesAsync(cancellationToken);

                            if (message.StatusId == 1)
                            {
                                // The mobile number always becomes PhoneNo1. PhoneNo2 is filled
                                // only when a second number is present, and the row is marked
                                // primary either way.
                                if (pendingTaxPayer.OtherPhoneNo != null && !string.IsNullOrWhiteSpace(pendingTaxPayer.OtherPhoneNo))
                                {
                                    var telephone = new Telephone()
                                    {
                                        TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                                        PhoneNo1 = pendingTaxPayer.MobileNo,
                                        PhoneNo2 = pendingTaxPayer.OtherPhoneNo,
                                        IsPrimary = "Y"
                                    };
                                    _context.Telephones.Add(telephone);

                                    await _context.SaveChangesAsync(cancellationToken);
                                }
                                else
                                {
                                    var telephone = new Telephone()
                                    {
                                        TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                                        PhoneNo1 = pendingTaxPayer.MobileNo,
                                        IsPrimary = "Y"
                                    };
                                    _context.Telephones.Add(telephone);

                                    await _context.SaveChangesAsync(cancellationToken);
                                }
                            }

                            // The response carries the trimmed UTIN as the STIN, and the first
                            // name after any correction by the validator.
                            response.Data = new RegistrationResponseDto() { STIN = request.PayerUtin.Trim(), Name = taxPayer.FirstName };

                            response.Message = "Registration was approved and created successfully.";

                            response.Succeeded = true;
                        }
                        else
                        {
                            response.Message = "Employee Id or FenrotorTin already exist in Database.";
                        }
                    }
                    else
                    {
                        response.Message = "Duplicate! a tax id already exist in Database for this Tax payer";
                    }
                }
            });

            return response;

        }

        /// <summary>
        /// Records the UTIN on the pending registration held for the email. Fails when no pending
        /// registration has that email.
        /// </summary>
        private async Task<Response<string>> UpdateTinAgainstIndividualPayer(string email, string payerUtin)
        {
            // Matches on trimmed email on both sides. When the caller already loaded this row, EF
            // returns the same tracked instance.
            var pendingTaxPayer = await _context.TaxpayerTemp
                .Where(x => x.EmailAddress.Trim() == email.Trim())
                .FirstOrDefaultAsync();

            if (pendingTaxPayer is null)
            {
                return new Response<string>(null, false, "Record not found for provided email address " + email + ".");
            }

            pendingTaxPayer.His_Utin = payerUtin.Trim();
            // The save commits the UTIN immediately, along with any other changes pending on the
            // context.
            await _context.SaveChangesAsync();

            return new Response<string>(pendingTaxPayer.His_Utin, true, "UTIN " + pendingTaxPayer.His_Utin + " recorded against " + email + ".");
        }

        /// <summary>
        /// Rejects a pending individual registration by deleting the TaxpayerTemp row whose email
        /// equals ContactEmail exactly, with no trimming. On success, the deleted row's first name
        /// is returned as Data.
        /// </summary>
        public async Task<Response<string>> DisApproveIndividualPayerRegistrationAsync(DisApproveTaxPayerRegistrationCommand request, CancellationToken cancellationToken)
        {
            Response<string> response = new Response<string>();

            var executionStrategy = _context.Database.CreateExecutionStrategy();
            await executionStrategy.ExecuteAsync(async () =>
            {
                // The semaphore is taken inside the retried delegate, so each attempt waits for
                // and releases its own slot.
                await semaphoreSlim.WaitAsync(cancellationToken);
                try
                {
                    var pendingTaxPayer = await _context.TaxpayerTemp.
                    Where(x => x.EmailAddress.Equals(request.ContactEmail)).FirstOrDefaultAsync();

                    if (pendingTaxPayer is null)
                    {
                        response.Message = "Record not found for provided email address " + request.ContactEmail + ".";
                        return;
                    }

                    _context.TaxpayerTemp.Remove(pendingTaxPayer);
                    await _context.SaveChangesAsync();

                    response.Data = pendingTaxPayer.FirstName;
                    response.Message = "Registration was disapproved successfully.";
                    response.Succeeded = true;

                    return;
                }
                catch (Exception e)
                {
                    // The formatted exception text is discarded. The response message is the inner
                    // exception's message, or empty when there is no inner exception.
                    ExceptionExtensions.Output(e);
                    response.Succeeded = false;
                    response.Message = e.InnerException?.Message ?? "";

                    return;
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            });

            return response;
        }
     
        /// <summary>
        /// Creates a taxpayer from the request itself rather than from the pending row, after the
        /// same pending-row, UTIN and FENROTOR duplicate checks as the approval path. It skips
        /// recording the UTIN on the pending row and skips FENROTOR validation. It links the payer
        /// to a tax agent when a reference number is given. The address and phone still come from
        /// the pending row, which is not deleted.
        /// </summary>
        public async Task<Response<RegistrationResponseDto>> CreateIndividualPayerRegistrationAsyncNEW(CreateIndividualPayerCommand request, CancellationToken cancellationToken)
        {

            Response<RegistrationResponseDto> response = new Response<RegistrationResponseDto>();

            var executionStrategy = _context.Database.CreateExecutionStrategy();
            await executionStrategy.ExecuteAsync(async () =>
            {
                //Check if utin already exist on the tax payer?
                var pendingTaxPayer = await _context.TaxpayerTemp.
            Where(x => x.EmailAddress.Trim() == request.ContactEmail.Trim()).FirstOrDefaultAsync(cancellationToken);
                if (pendingTaxPayer is null)
                {
                    response.Message = "Record not found for provided email address " + request.ContactEmail + ".";
                }
                else
                {
                    var searchPayerUtinFilter = await _context.Taxpayers.Where(x => x.PayerUtin == request.PayerUtin.Trim() && x.MerchantCode == _appSettings.MerchantCode).FirstOrDefaultAsync(cancellationToken);
                    //No record found for utin so we continue

                    if (searchPayerUtinFilter == null)
                    {
                        //Check if employee id or FenrotorTin already exist in the taxpayer table?
                        var staffEmployerIdExtraResult = _context.Taxpayers.Where(x => x.FENROTORTin.Trim() == request.FENROTORTin.Trim()).FirstOrDefault();
                        // A matching stored FENROTOR TIN, after trimming both sides, blocks
                        // creation with a duplicate message.
                        if (staffEmployerIdExtraResult is null)
                        {

                            // The taxpayer's fields come from the command through AutoMapper; the
                            // lines after it override the UTIN, merchant and revenue office, and
                            // zero the additional-employer ids.
                            var taxPayer = _mapper.Map<Taxpayer>(request);


                            taxPayer.PayerUtin = request.PayerUtin.Trim();
                            taxPayer.MerchantCode = _appSettings.MerchantCode;
                            taxPayer.RevenueOfficeId = Convert.ToInt32(_appSettings.DefaultRevenueOfficeId);
                            taxPayer.AdditionEmployerAddressId = 0;
                            taxPayer.AdditionEmployerDistrictId = 0;
                            taxPayer.AdditionEmployerLgaid = 0;
                            taxPayer.AdditionEmployerStreetId = 0;
                            taxPayer.AdditionEmployerTownId = 0;


                            // The agent link is set only for a non-empty reference, and it is
                            // trimmed first.
                            if (!string.IsNullOrEmpty(request.TaxAgentReferenceNumber))
                            {
                                taxPayer.TaxAgentReferenceNumber = request.TaxAgentReferenceNumber.Trim();
                            }

                            var result = _context.Taxpayers.Add(taxPayer);

                            var message = new MessageClass();

                            if (result is not null)
                            {
                                // Although the taxpayer came from the request, the address fields
                                // are copied from the pending row found by email.
                                var addressResult = new Address()
                                {
                                    TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                                    Address1 = SessionNullChecker.ObjectToString(pendingTaxPayer.Address1),
                                    Email = SessionNullChecker.ObjectToString(pendingTaxPayer.EmailAddress),
                                    LgaId = pendingTaxPayer.LgaId,
                                    TownID = pendingTaxPayer.CityOfResidence,
                                    CountryId = pendingTaxPayer.CountryOfBirth,
                                    StreetId = 0,
                                    Phone = pendingTaxPayer.MobileNo,
                                    PostalAddress = pendingTaxPayer.Address1,
                                    RevenueOfficeID = 1
                                };

                                _context.Addresss.Add(addressResult);
                                message.StatusId = 1;
                            }
                            else
                            {
                                message.StatusId = -1;
                            }

                            // A single save inserts the taxpayer and its address. The telephone
                            // save follows it.
                            await _context.SaveChangesAsync(cancellationToken);

                            if (message.StatusId == 1)
                            {
                                // The phone row follows the same rule as the approval path: the
                                // mobile number in PhoneNo1, and PhoneNo2 only when a second
                                // number is present.
                                if (pendingTaxPayer.OtherPhoneNo != null && !string.IsNullOrWhiteSpace(pendingTaxPayer.OtherPhoneNo))
                                {
                                    var telephone = new Telephone()
                                    {
                                        TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                                        PhoneNo1 = pendingTaxPayer.MobileNo,
                                        PhoneNo2 = pendingTaxPayer.OtherPhoneNo,
                                        IsPrimary = "Y"
                                    };
                                    _context.Telephones.Add(telephone);

                                    await _context.SaveChangesAsync(cancellationToken);

                                }
                                else
                                {
                                    var telephone = new Telephone()
                                    {
                                        TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                                        PhoneNo1 = pendingTaxPayer.MobileNo,
                                        IsPrimary = "Y"
                                    };
                                    _context.Telephones.Add(telephone);

                                    await _context.SaveChangesAsync(cancellationToken);
                                }
                            }

                            response.Data = new RegistrationResponseDto() { STIN = request.PayerUtin.Trim(), Name = taxPayer.FirstName };

                            response.Message = "Registration was approved and created successfully.";

                            response.Succeeded = true;
                        }
                        else
                        {
                            response.Message = "Employee Id or FenrotorTin already exist in Database.";
                        }
                    }
                    else
                    {
                        response.Message = "Duplicate! a tax id already exist in Database for this Tax payer";
                    }
                }
            });

            return response;

        }

        /// <summary>
        /// Converts a pending TaxpayerTemp row into a live taxpayer under the semaphore. It maps
        /// the taxpayer and address from the pending row, adds a telephone row, and then deletes
        /// the pending row. The UTIN and optional agent reference come from the request. Errors are
        /// returned with the inner exception's message.
        /// </summary>
        public async Task<Response<string>> CreateIndividualPayerRegistrationAsync(CreateIndividualPayerCommand request, CancellationToken cancellationToken)
        {
            Response<string> response = new Response<string>();

            var executionStrategy = _context.Database.CreateExecutionStrategy();
            await executionStrategy.ExecuteAsync(async () =>
            {
                await semaphoreSlim.WaitAsync(cancellationToken);
                try
                {
                    // The email match is exact, with no trimming, as in the disapproval path.
                    var pendingTaxPayer = await _context.TaxpayerTemp.
                    Where(x => x.EmailAddress.Equals(request.ContactEmail)).FirstOrDefaultAsync();

                    if (pendingTaxPayer is null)
                    {
                        response.Message = "Record not found for provided email address " + request.ContactEmail + ".";
                        return;
                    }

                    // The single pending row is wrapped in a list so that the Select projection
                    // and the Address[] mapping below both work over a collection.
                    List<TaxPayerTemp> employerPendingList = new List<TaxPayerTemp>
                    {
                        pendingTaxPayer
                    };

                    // ToList evaluates the projection once, so results[0] is the same Taxpayer
                    // instance that AddRange tracks and that the address and phone rows refer to.
                    var results = employerPendingList.Select(taxPayerTemp =>
                    {
                        var txPayer = _mapper.Map<Taxpayer>(taxPayerTemp);
                        txPayer.MerchantCode = _appSettings.MerchantCode;
                        txPayer.PayerUtin = request.PayerUtin.Trim();
                        txPayer.RevenueOfficeId = Convert.ToInt32(_appSettings.DefaultRevenueOfficeId); ;

                        if (!string.IsNullOrEmpty(request.TaxAgentReferenceNumber))
                        {
                            txPayer.TaxAgentReferenceNumber = request.TaxAgentReferenceNumber.Trim();
                        }


                        txPayer.AdditionEmployerLgaid = 0;
                        txPayer.AdditionEmployerTownId = 0;
                        txPayer.AdditionEmployerStreetId = 0;
                        txPayer.AdditionEmployerDistrictId = 0;
                        txPayer.AdditionEmployerAddressId = 0;


                        return txPayer;
                    }).ToList();
                    _context.Taxpayers.AddRange(results);


                    var message = new MessageClass();
                    //Address

                    var addressResults = _mapper.Map<Address[]>(employerPendingList);

                    // Each mapped address is tied to the single new taxpayer and given its phone,
                    // its postal address and revenue office 1.
                    foreach (var address in addressResults)
                    {
                        address.TaxPayerReferenceNumber = results[0].TaxPayerReferenceNumber;
                        address.Phone = pendingTaxPayer.MobileNo;
                        address.PostalAddress = pendingTaxPayer.Address1;
                        address.RevenueOfficeID = 1;
                    }

                    _context.Addresss.AddRange(addressResults);
                    // StatusId is set to 1 unconditionally here, so the telephone block below runs
                    // whenever execution gets this far.
                    message.StatusId = 1;


                    // The taxpayer and address rows are inserted by this one save. Cancellation is
                    // honoured here but not by the later saves.
                    await _context.SaveChangesAsync(cancellationToken);

                    if (message.StatusId == 1)
                    {
                        if (pendingTaxPayer.OtherPhoneNo != null && !string.IsNullOrWhiteSpace(pendingTaxPayer.OtherPhoneNo))
                        {
                            var telephone = new Telephone
                            {
                                TaxPayerReferenceNumber = results[0].TaxPayerReferenceNumber,
                                PhoneNo1 = pendingTaxPayer.MobileNo,
                                PhoneNo2 = pendingTaxPayer.OtherPhoneNo,
                                IsPrimary = "Y"
                            };
                            _context.Telephones.Add(telephone);

                            await _context.SaveChangesAsync();

                        }
                        else
                        {
                            var telephone = new Telephone
                            {
                                TaxPayerReferenceNumber = results[0].TaxPayerReferenceNumber,
                                PhoneNo1 = pendingTaxPayer.MobileNo,

                                IsPrimary = "Y"
                            };
                            _context.Telephones.Add(telephone);

                            await _context.SaveChangesAsync();
                        }
                    }

                    //remove Taxpayetemp after successful pulling
                    _context.TaxpayerTemp.Remove(pendingTaxPayer);
                    // The pending row is deleted last. If any earlier save throws, it stays in
                    // TaxpayerTemp and the error is returned.
                    await _context.SaveChangesAsync();

                    // Data is the trimmed UTIN, not a name as in the approval path.
                    response.Data = request.PayerUtin.Trim();
                    response.Message = "Registration was approved and created successfully.";
                    response.Succeeded = true;

                    return;
                }
                catch (Exception e)
                {
                    ExceptionExtensions.Output(e);
                    response.Succeeded = false;
                    response.Message = e.InnerException?.Message ?? "";

                    return;
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            });

            return response;
        }

        /// <summary>
        /// Updates a taxpayer's FENROTOR TIN, email and primary phone under the semaphore, after an
        /// OTP check. The payer is found by reference number within the merchant. The new TIN is
        /// fully validated against the stored names, and a reported name difference replaces those
        /// names. The phone then overwrites PhoneNo1 on the first telephone row, or a new row is
        /// added when none exists.
        /// </summary>
        public async Task<Response<string>> UpdateTaxPayerTaxIDAsync(UpdateTaxPayerTinCommand request, CancellationToken cancellationToken)
        {
            Response<string> response = new Response<string>();

            var executionStrategy = _context.Database.CreateExecutionStrategy();
            await executionStrategy.ExecuteAsync(async () =>
            {
                await semaphoreSlim.WaitAsync(cancellationToken);
                try
                {

                    // The OTP is checked before any lookup, so an invalid code reads no taxpayer
                    // data.
                    var verifiedOtpStatus = await _otpService.VerifyOtpAsync(request.Email, request.Otp);
                    if (!verifiedOtpStatus)
                    {
                        response.Succeeded = false;
                        response.Message = "Invalid otp provided.";

                        return;
                    }

                    var taxPayerResult = await _context.Taxpayers.
                    Where(x => x.TaxPayerReferenceNumber == request.TaxPayerReferenceNo.Trim() && x.MerchantCode == _appSettings.MerchantCode).FirstOrDefaultAsync();

                    if (taxPayerResult is null)
                    {
                        response.Succeeded = false;
                        response.Message = "Unknown request, kindly try again later with a valid STin.";

                        return;
                    }

                    // Submitting the TIN already on record returns Succeeded false with an
                    // already-updated message, and nothing is saved.
                    if (taxPayerResult.FENROTORTin != null && taxPayerResult.FENROTORTin == request.FENROTORTin.Trim())
                    {
                        response.Succeeded = false;
                        response.Message = "Tax ID " + request.FENROTORTin + " is already Updated. Thank you.";

                        return;
                    }

                    var validateResult = await ValidatePayerFENROTORTinAsync(new ValidateFenrotorTinDto()
                    {
                        PayerType = PayerType.Individual,
                        FENROTOR = request.FENROTORTin,
                        FirstName = taxPayerResult.FirstName,
                        LastName = taxPayerResult.Surname,
                        OtherName = taxPayerResult.OtherName,
                        IsFullValidation = true
                    });

                    if (!validateResult.Succeeded)
                    {
                        // As in the approval path, a "difference" result adopts the validator's
                        // names and continues, while any other failure stops the update before any
                        // write.
                        if (validateResult.Message.Contains("difference"))
                        {
                            taxPayerResult.FirstName = validateResult.Data.First_Name;
                            taxPayerResult.Surname = validateResult.Data.Last_Name; ;
                            taxPayerResult.OtherName = validateResult.Data.Middle_Name;
                        }
                        else
                        {
                            response.Succeeded = validateResult.Succeeded;
                            response.Message = validateResult.Message;
                            return;
                        }

                    }

                    // The email is replaced with the one the OTP was verified against.
                    taxPayerResult.FENROTORTin = request.FENROTORTin.Trim();
                    taxPayerResult.Email = request.Email.Trim();

                    _context.Taxpayers.Update(taxPayerResult);
                    await _context.SaveChangeAsync(cancellationToken);

                    //Now we update the phone number
                    var telephoneResult = await _context.Telephones.Where(x => x.TaxPayerReferenceNumber == taxPayerResult.TaxPayerReferenceNumber).FirstOrDefaultAsync();
                    // Only the first telephone row found for the payer has its PhoneNo1 replaced.
                    // Any other phone columns are left untouched.
                    if (telephoneResult is not null)
                    {
                        telephoneResult.PhoneNo1 = request.PhoneNo.Trim();
                        _context.Telephones.Update(telephoneResult);
                        await _context.SaveChangeAsync(cancellationToken);
                    }
                    else
                    {
                        // With no existing row, a new one is added with the phone as given
                        // (untrimmed) and no IsPrimary value.
                        var telephone = new Telephone
                        {
                            PhoneNo1 = request.PhoneNo,
                            TaxPayerReferenceNumber = request.TaxPayerReferenceNo
                        };
                        _context.Telephones.Add(telephone);
                        await _context.SaveChangesAsync(cancellationToken);
                    }

                    response.Succeeded = true;
                    response.Message = "Tax ID updated successfully.";

                    return;
                }
                catch (Exception e)
                {
                    // The catch follows the same rule as the other semaphore paths: only the inner
                    // exception's message is returned, or empty when there is none.
                    ExceptionExtensions.Output(e);
                    response.Succeeded = false;
                    response.Message = e.InnerException?.Message ?? "";

                    return;
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            });

            return response;
        }

        /// <summary>
        /// Returns every TaxpayerTemp row without filtering. Succeeded is true only when at least
        /// one row exists; an empty table gives Succeeded false and an empty list in Data.
        /// </summary>
        public async Task<Response<List<TaxPayerTemp>>> GetPendingTaxPayerAsync(GetPendingTaxPayerRegistrationQuery request, CancellationToken cancellationToken)
        {
            Response<List<TaxPayerTemp>> response = new Response<List<TaxPayerTemp>>();


            var result = await _context.TaxpayerTemp
            .ToListAsync(cancellationToken);

            response.Data = result;
            response.Succeeded = result.Any();
            return response;
        }

        /// <summary>
        /// Emails a taxpayer's UTIN to the address that exactly matches a stored taxpayer email.
        /// Succeeded is set only after SendEmailAsync completes, and no email is sent when no match
        /// is found.
        /// </summary>
        public async Task<Response<string>> GetTaxPayerSTINAsync(string email, CancellationToken cancellationToken)
        {
            Response<string> response = new Response<string>();

            var taxPayer = await _context.Taxpayers
                    .Where(x => x.Email == email)
                    .FirstOrDefaultAsync(cancellationToken);

            if (taxPayer is null)
            {
                response.Message = "We could not find record for the provided email, kindly visit any Tax agent office to retreive your STIN.";
                return response;
            }
            // The HTML body puts the UTIN in a heading between the fixed text.
            var yourTaxID = @"<h2> State Tax ID </h2>
                        <p> 
                        Your state Tax ID is ; </p>    

                        <h2>" + taxPayer.PayerUtin + @"</h2>
                        
                        <p> If you did not request for your STIN kindly ignore.
                        ";

            // The single recipient is the trimmed email, with the subject "State Tax ID" and the
            // HTML body.
            MessageDto messageDto = new(new[] { email.Trim() }, "State Tax ID", yourTaxID, null);
            await _emailService.SendEmailAsync(messageDto);

            response.Succeeded = true;
            response.Message = "STIN sent to your email address, kindly check your mail.";
            return response;
        }

        /// <summary>
        /// Finds a taxpayer by exact email who also has at least one telephone row whose PhoneNo1,
        /// PhoneNo2 or PhoneNo3 equals the given number, all in one query. When there is no match,
        /// Data is null and Succeeded keeps its default.
        /// </summary>
        public async Task<Response<TaxPayerCheckResponse>> GetTaxPayerDetailsAsync(string email, string phoneNo, CancellationToken cancellationToken)
        {
            Response<TaxPayerCheckResponse> response = new Response<TaxPayerCheckResponse>();
            var taxPayer = await _context.Taxpayers
                            .Where(x => x.Email == email && _context.Telephones.Any(t => t.TaxPayerReferenceNumber == x.TaxPayerReferenceNumber
                                && (t.PhoneNo1 == phoneNo || t.PhoneNo2 == phoneNo || t.PhoneNo3 == phoneNo)))
                            .FirstOrDefaultAsync(cancellationToken);
            if (taxPayer is not null)
            {
                // The name joins first name, surname and other name with spaces, and a null part
                // becomes empty text. For example, "ADA", "OBI" and null give "ADA OBI ", with a
                // trailing space.
                var taxPayerCheckResponse = new TaxPayerCheckResponse
                {
                    Status = 1,
                    Data = new TaxPayerDetails
                    {
                        Email = taxPayer.Email,
                        Name = taxPayer.FirstName +" "+ taxPayer.Surname + " "+ taxPayer.OtherName,
                        STIN = taxPayer.PayerUtin
                    }
                };
                response.Succeeded = true;
                response.Data = taxPayerCheckResponse;
            }
            return response;
        }
    }
}
