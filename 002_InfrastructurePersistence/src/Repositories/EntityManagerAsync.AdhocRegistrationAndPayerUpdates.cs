/*
 * Registers ad hoc payers, updates payer and agent records, verifies payer email addresses and
 * lists states, countries, LGAs and towns. Both registration methods reject a contact email
 * already in AdhocRegs, get a new STIN from the docreateSTIN stored procedure through
 * GeneratePayerUtinAsync, then map a DTO to an AdhocReg and save it, returning the STIN in
 * StatusMessage. UpdatePayerDetailsAsync either edits email and phone in the context and mails a
 * link built by GenerateVerificationUrl, or hands the request to a stored procedure.
 * VerifyUserEmailAsync unprotects that link with the same static protector and marks the email
 * verified if the link is still within its expiry.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Dtos.TaxPayer;
using Application.Enums;
using Application.Interfaces;
using Application.Models;
using AutoMapper;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Application.Queries;
using Dapper;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Contexts;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using System.Data;
using System.Security.Cryptography;

namespace Infrastructure.Persistence.Repositories;

public partial class EntityManagerAsync : IEntityManager
{
    /// <summary>
    /// Protects the payer UTIN and address carried by an email verification link, so that only
    /// this service can make a link that verifies an address.
    /// </summary>
    private static readonly IDataProtector EmailVerificationProtector = DataProtectionProvider.Create("BackEnd").CreateProtector("EmailVerification");

    /// <summary>
    /// Returns the whole Taxpayers set as a deferred query, and the request is not used to filter
    /// it. Any filtering, and the actual database read, happen when the caller composes and
    /// enumerates the query.
    /// </summary>
    public async Task<IQueryable<Taxpayer>> GetTaxPayerAsync(GetTaxPayerRegistrationQuery request, CancellationToken cancellationToken)
    {
        return _context.Taxpayers.AsQueryable();
    }

    //Process payer registration for individuals
    public async Task<Response<string>> ProcessIndividualPayerRegistrationAsync(CreateTaxPayerIndividualCommand request, CancellationToken cancellationToken)
    {
        var response = new Response<string>();

        // Runs the body through EF Core's execution strategy, which may run the delegate again on
        // a transient database failure. Every exception is caught inside, so the strategy sees a
        // normal finish. The outcome travels only in the shared response object returned at the
        // end.
        await _context.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            {

                try
                {
                    int trialCount = 0;
                    string? generatedSTIN;

                    // The duplicate check runs only when an email is supplied, so a registration
                    // without an email is never rejected as a duplicate.
                    if (!string.IsNullOrEmpty(request.ContactEmail))
                    {
                        if (await _context.AdhocRegs.AnyAsync(x => x.Email == request.ContactEmail))
                        {
                            response.StatusId = -1;
                            response.StatusMessage = "Registration already exist with this Email Address. " + request.ContactEmail + ". Thank you.";
                            return response;
                        }
                    }

                    // This one-argument call binds to the private overload below, which uses the
                    // configured merchant code. An empty result here ends the registration before
                    // any row is added.
                    generatedSTIN = await GeneratePayerUtinAsync(Convert.ToInt32(PayerType.Personal));
                    if (string.IsNullOrEmpty(generatedSTIN))
                    {
                        response.StatusId = -1;
                        response.StatusMessage = "We are sorry! something went wrong at our end, unable to issue PayerUtin. Kindly contact support.";
                        return response;
                    }

                    generatedSTIN = await GeneratePayerUtinAsync(Convert.ToInt32(PayerType.Personal));

                    // Retries while the candidate is empty or already used by an AdhocReg. Trace:
                    // the value from the line above is checked, plus up to three regenerations. On
                    // the fourth failed check trialCount reaches 4, exceeds 3, and the method
                    // returns the support error.
                    while (string.IsNullOrEmpty(generatedSTIN) || await _context.AdhocRegs.AnyAsync(x => x.STIN == generatedSTIN))
                    {
                        trialCount++;
                        if (trialCount > 3)
                        {
                            response.StatusId = -1;
                            response.StatusMessage = "We are sorry! something went wrong at our end, unable to issue PayerUtin. Kindly contact support.";
                            return response;
                        }

                        //Generate again
                        generatedSTIN = await GeneratePayerUtinAsync(Convert.ToInt32(PayerType.Personal));
                    }

                    trialCount = 0;
                    // A null or blank platform code falls back to PDMS. The code also feeds
                    // CreatedBy: for example, code web gives "WEB Thru PDMS Service.".
                    string appname = request.PlatFormCode;
                    appname = string.IsNullOrEmpty(appname) ? "PDMS" : request.PlatFormCode;

                    var registerEmployerDto = new RegisterEmployerDto
                    {
                        Surname = request.Surname,
                        FirstName = request.FirstName,
                        OtherName = request.OtherName,
                        StateId = request.StateResidenceId,
                        LgaId = request.LgaResidenceId,
                        GenderId = request.GenderId,
                        MerchantCode = _appSettings.MerchantCode,
                        PhoneNumber = SessionNullChecker.ObjectToString(request.ContactPhoneNo),
                        Email = SessionNullChecker.ObjectToString(request.ContactEmail),
                        TIN = request.ContactTin,
                        Address = request.ContactAddress,
                        CreatedBy = appname.ToUpperInvariant() + " Thru PDMS Service.",
                        DateCreated = DateTime.Now,
                        AppName = appname,
                        YearOfBirth = SessionNullChecker.ObjectToString(request.YearOfBirth),
                        TypeId = 4,
                        Salution = SessionNullChecker.ObjectToString(request.Title),
                        STIN = generatedSTIN
                    };

                    // The configured AutoMapper map decides which of these values reach the
                    // entity, including the STIN that is echoed back on success.
                    AdhocReg registerEmployer = _mapper.Map<AdhocReg>(registerEmployerDto);

                    _context.AdhocRegs.Add(registerEmployer);

                    // A positive count means the row was stored. StatusMessage then holds the new
                    // STIN rather than text, so callers read it as the payer identifier.
                    if (await _context.SaveChangeAsync(cancellationToken) > 0)
                    {
                        response.StatusId = 1;
                        response.StatusMessage = registerEmployer.STIN ?? "";
                        return response;
                    }

                    response.StatusId = -1;
                    response.StatusMessage = "Registration Unsuccessful, please try again later.";
                    return response;


                }
                catch (Exception ex)
                {
                    // The returned message is the inner exception's message, or empty when there
                    // is none. The outer exception's own message is not returned.
                    ex.Output();
                    response.StatusId = -1;
                    response.StatusMessage = ex.InnerException?.Message ?? "";
                }

                return response;
            }
        });

        return response;
    }

    //Process payer registration for others
    public async Task<MessageClass> ProcessOthersPayerRegistrationAsync(OthersPayerRequest request, CancellationToken cancellationToken)
    {
        var response = new MessageClass();

        // Waits on the shared semaphoreSlim before any read, and the finally block releases it on
        // every exit, including the early returns. If cancellation fires while waiting, the throw
        // happens before the try is entered, so no release is owed.
        await semaphoreSlim.WaitAsync(cancellationToken);

        {
            try
            {
                int trialCount = 0;
                string? generatedSTIN;

                // Same rule as for individuals: only a supplied email is checked against existing
                // AdhocRegs.
                if (!string.IsNullOrEmpty(request.ContactEmail))
                {
                    if (_context.AdhocRegs.Any(x => x.Email == request.ContactEmail))
                    {
                        response.StatusId = -1;
                        response.StatusMessage = "Registration already exist with this Email Address. " + request.ContactEmail + ". Thank you.";
                        return response;
                    }
                }

                generatedSTIN = await GeneratePayerUtinAsync(Convert.ToInt32(PayerType.Others));
                if (string.IsNullOrEmpty(generatedSTIN))
                {
                    response.StatusId = -1;
                    response.StatusMessage = "We are sorry! something went wrong at our end, unable to issue PayerUtin. Kindly contact support.";
                    return response;
                }

                generatedSTIN = await GeneratePayerUtinAsync(Convert.ToInt32(PayerType.Others));

                // Same bounded retry as the individual path: the candidate plus at most three
                // regenerations are checked against existing STINs before giving up.
                while (string.IsNullOrEmpty(generatedSTIN) || _context.AdhocRegs.Any(x => x.STIN == generatedSTIN))
                {
                    trialCount++;
                    if (trialCount > 3)
                    {
                        response.StatusId = -1;
                        response.StatusMessage = "We are sorry! something went wrong at our end, unable to issue PayerUtin. Kindly contact support.";
                        return response;
                    }

                    //Generate again
                    generatedSTIN = await GeneratePayerUtinAsync(Convert.ToInt32(PayerType.Others));
                }

                trialCount = 0;
                string appname = request.PlatFormCode;
                appname = string.IsNullOrEmpty(appname) ? "PDMS" : request.PlatFormCode;


                // Others carry a single PayerName and a JTBTIN instead of split names, gender and
                // birth year. The mapper still turns this DTO into the same AdhocReg entity.
                var registerEmployerDto = new OthersPayerDto
                {
                    PayerName = request.PayerName,
                    StateId = request.StateResidenceId,
                    LgaId = request.LgaResidenceId,
                    MerchantCode = _appSettings.MerchantCode,
                    PhoneNumber = SessionNullChecker.ObjectToString(request.ContactPhoneNo),
                    Email = SessionNullChecker.ObjectToString(request.ContactEmail),
                    JTBTIN = request.JTBTIN,
                    Address = request.ContactAddress,
                    CreatedBy = appname.ToUpperInvariant() + " Thru PDMS Service.",
                    DateCreated = DateTime.Now,
                    AppName = appname,
                    Salution = SessionNullChecker.ObjectToString(request.Title),
                    STIN = generatedSTIN
                };

                AdhocReg registerEmployer = _mapper.Map<AdhocReg>(registerEmployerDto);

                _context.AdhocRegs.Add(registerEmployer);

                if (await _context.SaveChangeAsync(cancellationToken) > 0)
                {
                    response.StatusId = 1;
                    response.StatusMessage = registerEmployer.STIN ?? "";
                    return response;
                }

                response.StatusId = -1;
                response.StatusMessage = "Registration Unsuccessful, please try again later.";
                return response;


            }
            catch (Exception ex)
            {
                ex.Output();
                response.StatusId = -1;
                response.StatusMessage = ex.InnerException?.Message ?? "";
            }
            finally
            {
                //Always release the semaphore
                semaphoreSlim.Release();
            }
        }

        return response;

    }


    //Generate PayerUtin
    public async Task<string> GeneratePayerUtinAsync(int sentPayerType, string? merchantcode = null)
    {
        // Asks the docreateSTIN stored procedure for a new identifier for the given payer type and
        // merchant. It returns the @ReturnValue output (up to 20 characters), or an empty string
        // when the procedure leaves it empty. Any exception yields null instead, so callers must
        // treat both null and empty as failure.
        try
        {
            MessageClass response = new();

            var dbparams = new DynamicParameters();

            // A null or empty merchantcode falls back to the configured MerchantCode.
            string merchantcd = string.IsNullOrEmpty(merchantcode) ? _appSettings.MerchantCode : merchantcode;
            dbparams.Add("merchantCode", merchantcd, DbType.String);
            dbparams.Add("type", Convert.ToInt64(sentPayerType), DbType.Int64);
            dbparams.Add("@ReturnValue", null, DbType.String, ParameterDirection.Output, 20);

            await _dapper.ExecuteAsync("[dbo].[docreateSTIN]", dbparams, CommandType.StoredProcedure, _appSettings.DefaultConnection!);

            // The output parameter can only be read after ExecuteAsync has completed.
            string returnvalueValue = dbparams.Get<string>("@ReturnValue");

            if (!string.IsNullOrEmpty(returnvalueValue))
            {
                response.StatusMessage = returnvalueValue;
                response.StatusId = 1;
            }
            else
            {
                response.StatusMessage = string.Empty;
                response.StatusId = -1;
            }

            return response.StatusMessage;
        }
        catch (Exception ex)
        {
            // The exception text is computed but not kept, so callers learn of the failure only
            // from the null return.
            _ = ex.GetFullMessage();

            return null;
        }
    }

    public async Task<Response<string>> UpdatePayerDetailsAsync(PayerUpdateCommand request, CancellationToken cancellationToken)
    {
        // Uses an inner join, so the compliance path is taken only when a payer has this UTIN and
        // at least one Telephones row with the same TaxPayerReferenceNumber. A payer without a
        // phone row, or no payer at all, goes to the stored-procedure update with address id 0.
        var taxPayerCompliant = await (from payer in _context.Taxpayers
                                      join phone in _context.Telephones on payer.TaxPayerReferenceNumber equals phone.TaxPayerReferenceNumber
                                      where payer.PayerUtin == request.UTIN
                                      select new CompliantDto
                                      {
                                          TaxPayer = payer,
                                          Telephone = phone
                                      }).FirstOrDefaultAsync(cancellationToken);

        if(taxPayerCompliant != null)
            return await HandleComplianceUpdate(taxPayerCompliant, request, cancellationToken);

        else
            return await HandleFullUpdate(0, request);


    }

    /// <summary>
    /// Edits a tracked taxpayer's email and phone in place. It first rejects an email used by
    /// another UTIN, or a phone held in any slot under another reference number. It then works out
    /// what changed, mails a verification link for a new email, and saves once at the end.
    /// </summary>
    private async Task<Response<string>> HandleComplianceUpdate(
    CompliantDto record, PayerUpdateCommand request, CancellationToken cancellationToken)
    {
        var taxPayer = record.TaxPayer;
        var telephone = record.Telephone;

        var email = request.Email?.Trim();
        var phone = request.PhoneNumber?.Trim();

        // Blank input is ignored, and this payer's own rows are excluded, so re-entering the
        // payer's current email or phone is not a conflict.
        var emailExists = !string.IsNullOrWhiteSpace(email) &&
                          await _context.Taxpayers
                              .AnyAsync(x => x.Email == email && x.PayerUtin != request.UTIN, cancellationToken);

        var phoneExists = !string.IsNullOrWhiteSpace(phone) &&
                          await _context.Telephones
                              .AnyAsync(t => (t.PhoneNo1 == phone || t.PhoneNo2 == phone || t.PhoneNo3 == phone)
                                          && t.TaxPayerReferenceNumber != taxPayer.TaxPayerReferenceNumber,
                                          cancellationToken);

        if (emailExists || phoneExists)
        {
            return new Response<string>
            {
                Succeeded = false,
                Message = emailExists && phoneExists
                    ? "Both the email and phone number are already in use by another taxpayer."
                    : emailExists
                        ? "This email address is already in use by another taxpayer."
                        : "This phone number is already in use by another taxpayer."
            };
        }

        // Any non-blank email counts, even one equal to the stored address. Resubmitting the same
        // email therefore sends a fresh link and resets verification.
        var hasEmailToUpdate = !string.IsNullOrWhiteSpace(email);
        // A phone counts as new only if it matches none of the three stored slots, compared
        // ignoring case. A new phone replaces PhoneNo1 and leaves the other two slots as they
        // were.
        var hasPhoneToUpdate = telephone != null &&
                               !string.IsNullOrWhiteSpace(phone) &&
                               !string.Equals(telephone.PhoneNo1, phone, StringComparison.OrdinalIgnoreCase) &&
                               !string.Equals(telephone.PhoneNo2, phone, StringComparison.OrdinalIgnoreCase) &&
                               !string.Equals(telephone.PhoneNo3, phone, StringComparison.OrdinalIgnoreCase);

        if (!hasEmailToUpdate && !hasPhoneToUpdate)
        {
            return new Response<string>
            {
                Succeeded = true,
                Message = "No update was required"
            };
        }

        if (hasPhoneToUpdate)
        {
            telephone.PhoneNo1 = phone;
        }

        if (hasEmailToUpdate)
        {
            try
            {
                // The template is read from Pages under the process's current directory, so it
                // depends on the working directory the service starts in.
                string templatePath = Path.Combine(Directory.GetCurrentDirectory(), "Pages", "EmailVerificationTemplate.html");

                var agentOrganization = await _context.TaxAgents
                    .Where(x => x.TaxAgentReferenceNumber == taxPayer.TaxAgentReferenceNumber)
                    .Select(x => x.OrganizationName)
                    .FirstOrDefaultAsync();

                string verificationLink = await GenerateVerificationUrl(
                    taxPayer.PayerUtin.ToString(),
                    _appSettings.SelfServiceFrontendBaseUrl,
                    taxPayer.PayerUtin,
                    email);

                // Each {{placeholder}} is swapped by plain string replacement. The greeting uses
                // FirstName, or Surname when FirstName is blank.
                string message = System.IO.File.ReadAllText(templatePath)
                    .Replace("{{firstName}}", string.IsNullOrEmpty(taxPayer.FirstName) || string.IsNullOrWhiteSpace(taxPayer.FirstName) ? taxPayer.Surname : taxPayer.FirstName)
                    .Replace("{{organization_name}}", agentOrganization)
                    .Replace("{{logo_url}}", _appSettings.StateLogoUrl)
                    .Replace("{{expiry_time}}", _appSettings.EmailVerificationExpiryTime.ToString())
                    .Replace("{{support_email}}", _appSettings.ComplaintEmail)
                    .Replace("{{organization_website}}", _appSettings.Website)
                    .Replace("{{verification_link}}", verificationLink);

                var emailDto = new MessageDto(
                    new List<string> { email },
                    "Self Service Email Verification",
                    message, null);

                // Email, IsEmailVerified and the sent time change only when the send reports
                // success, so a failed send leaves the stored address and its verification state
                // untouched. The UTC sent time starts the expiry window that VerifyUserEmailAsync
                // measures.
                if (await _emailService.SendEmailWithFeedbackResponseAsync(emailDto))
                {
                    taxPayer.Email = email;
                    taxPayer.IsEmailVerified = false;
                    taxPayer.VerificationEmailSentDate = DateTime.UtcNow;
                }
            }
            catch
            {
                // Any exception while reading the template, building the link or sending still
                // saves pending changes, such as a new PhoneNo1. It then reports Succeeded true
                // with a failure message, so callers must read Message.
                await _context.SaveChangesAsync(cancellationToken);
                return new Response<string>
                {
                    Succeeded = true,
                    Message = "Failed to send email verification to " + email
                };
            }
        }

        // SaveChangesAsync returns 0 when nothing tracked changed. For example, this happens when
        // only an email was given and the send reported false.
        if (await _context.SaveChangesAsync(cancellationToken) == 0)
        {
            return new Response<string>
            {
                Succeeded = false,
                Message = "Failed to save changes"
            };
        }

        // The extra sentence is added whenever the saved email is non-blank and unverified after
        // the edit.
        return new Response<string>
        {
            Succeeded = true,
            Message = $"Tax payer record updated successfully. {(!taxPayer.IsEmailVerified && !string.IsNullOrWhiteSpace(taxPayer.Email) ? "A verification email has been sent." : "")}"
        };
    }


    private Task<string> GenerateVerificationUrl(string payerId, string origin, string payerUtin, string email)
    {
        var endpointUri = new Uri(origin + AppConstants.VerifyEmailRoute);
        var verificationUri = QueryHelpers.AddQueryString(endpointUri.ToString(), "utin", EmailVerificationProtector.Protect(payerUtin + " " + email));
        return Task.FromResult(verificationUri);
    }

    /// <summary>
    /// Passes the whole request to the UpdatePayerDetails stored procedure; what is inserted or
    /// updated is decided there.
    /// </summary>
    private async Task<Response<string>> HandleFullUpdate(long addressId, PayerUpdateCommand request)
    {
        var dbparams = new DynamicParameters();
        dbparams.Add("CourtesyTitle", request.CourtesyTitle);
        dbparams.Add("FirstName", request.FirstName);
        dbparams.Add("Surname", request.Surname);
        dbparams.Add("OtherName", request.OtherName);
        dbparams.Add("PayerAddress", request.Address);
        dbparams.Add("PayerUtin", request.UTIN);
        dbparams.Add("EmailAddress", request.Email);
        dbparams.Add("PhoneNumber", request.PhoneNumber);
        dbparams.Add("RevenueOfficeId", request.RevenueOfficeID);
        dbparams.Add("PayerAddressId", addressId);
        dbparams.Add("LgaId", request.LgaId);
        // A zero TownId or BusinessTypeId is sent as NULL rather than as id 0.
        dbparams.Add("TownID", request.TownId == 0 ? null : request.TownId);
        dbparams.Add("BusinessTypeId", request.BusinessTypeId == 0 ? null : request.BusinessTypeId);
        dbparams.Add("FENROTORTin", request.FENROTORTin);

        // @ErrMsg (up to 50 characters) is read back as the response message. Succeeded is true
        // whenever the call does not throw, so the procedure's outcome is known only from that
        // text.
        dbparams.Add("@ErrMsg", null, DbType.String, ParameterDirection.Output, 50);
        dbparams.Add("@ErrId", null, DbType.Int32, ParameterDirection.Output, 2);

        await _dapper.ExecuteAsync("[dbo].[UpdatePayerDetails]", dbparams, CommandType.StoredProcedure, _appSettings.DefaultConnection!);

        return new Response<string>
        {
            Succeeded = true,
            Message = dbparams.Get<string>("@ErrMsg")
        };
    }

    public async Task<Response<string>> VerifyUserEmailAsync(string payerUtin, CancellationToken cancellationToken)
    {
        try
        {
            // payerUtin is the link's utin value: the payer UTIN and the address the link was sent
            // to, as GenerateVerificationUrl protected them. A value it did not make finds no payer.
            string[] link;
            try
            {
                // Unprotect accepts only text made by a protector with the same application name
                // and purpose. The result is split at the first space into UTIN and email, the
                // format GenerateVerificationUrl writes.
                link = EmailVerificationProtector.Unprotect(payerUtin).Split(' ', 2);
            }
            catch (CryptographicException)
            {
                // A tampered, foreign or unreadable value becomes a null pair, which the query
                // below turns into no match and "Payer not found".
                link = new string[] { null, null };
            }
            // Matching on both UTIN and the stored Email means a link stops working once the
            // payer's address has been changed after the link was sent.
            var payer = await _context.Taxpayers
                .FirstOrDefaultAsync(x => link[0] != null && x.PayerUtin == link[0] && x.Email == link[1]);

            //Check Payer
            if (payer == null)
            {
                return new Response<string>()
                {
                    Succeeded = false,
                    Message = "Payer not found"
                };
            }
            // A payer with no recorded sent date has no link outstanding, so nothing can be
            // verified.
            if (string.IsNullOrWhiteSpace(payer.Email) || string.IsNullOrEmpty(payer.Email) || payer.VerificationEmailSentDate == null)
            {
                //Return 
                return new Response<string>()
                {
                    Succeeded = false,
                    Message = "No pending email verification for this payer"
                };
            }


            //Check Link Expiry
            var timeDifference = DateTime.UtcNow - payer.VerificationEmailSentDate.Value;
            // Age is measured in hours, in UTC, from VerificationEmailSentDate. Example: with an
            // expiry of 24, a link sent at 10:00 UTC and opened at 09:30 UTC the next day is 23.5
            // hours old and passes. Opened at 10:30 it is 24.5 hours old and is refused.
            if (timeDifference.TotalHours > _appSettings.EmailVerificationExpiryTime)
            {
                //Return 
                return new Response<string>()
                {
                    Succeeded = false,
                    Message = "Sorry, this verification code has expired, kindly resend a new one from the admin"
                };
            }

            // An already verified payer is not rejected; verifying again only refreshes
            // EmailVerifiedDate.
            payer.IsEmailVerified = true;
            payer.EmailVerifiedDate = DateTime.UtcNow;

            _context.Taxpayers.Update(payer);
            var isSaved = await _context.SaveChangesAsync(cancellationToken);

            if (isSaved > 0)
            {
                return new Response<string>()
                {
                    Succeeded = true,
                    Message = "Email verified successfully",
                    Data = payer.PayerUtin
                };
            }

            return new Response<string>()
            {
                Succeeded = false,
                Message = "Email could not be verified"
            };
        }
        catch (Exception e)
        {
            // Writes the exception to the console and rethrows it unchanged, so callers still see
            // the failure.
            Console.WriteLine(e);
            throw;
        }
    }

    //Update Agent Information
    public async Task<Response<string>> UpdateAgentDetailsAsync(AgentUpdateCommand request, CancellationToken cancellationToken)
    {
        // The branch taken depends only on whether a taxpayer with this UTIN exists in Taxpayers.
        Taxpayer? taxpayerRegister = await _context.Taxpayers.Where(x => x.PayerUtin == request.UTIN).FirstOrDefaultAsync();

        if (taxpayerRegister == null)
        {
            // With no taxpayer, everything goes to the UpdateAgentDetails stored procedure.
            // Parameters are sent both with and without the @ prefix, and the procedure decides
            // what to do with them.
            var dbparams = new DynamicParameters();
            dbparams.Add("CACNumber", request.CACRegistrationNo, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("OrganizationName", request.OrganizationName, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("Street", request.Street, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("City", request.City, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("RegistrationNumber", request.RegistrationNumber, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("DateAdded", request.DateOfRegistration, DbType.DateTime, ParameterDirection.Input, 255);
            dbparams.Add("AgentTin", request.TIN, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("PayerUtin", request.UTIN, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("AgentEmail", request.AgentEmail, DbType.String, ParameterDirection.Input, 255);

            // Name joins surname, first and other names with single spaces, so a null part still
            // leaves its space. Example: "Ade", "Bola" and null give "Ade Bola ". This parameter
            // is declared with size 50.
            dbparams.Add("@Name", request.SurName + " " + request.FirstName + " " + request.OtherName, DbType.String, ParameterDirection.Input, 50);
            dbparams.Add("@SurName", request.SurName, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@FirstName", request.FirstName, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@OtherName", request.OtherName, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@Street", request.Street, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@City", request.City, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@Number", request.PhoneNo, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@ForeignNumber", request.ForeignNo, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@InternationalNumber", request.IntNo, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@stateId", request.StateId, DbType.Int64, ParameterDirection.Input, 255);
            dbparams.Add("@LgaId", request.LgaId, DbType.Int64, ParameterDirection.Input, 255);
            dbparams.Add("@TownId", request.TownId, DbType.Int64, ParameterDirection.Input, 255);
            dbparams.Add("@countryId", request.CountryId, DbType.Int64, ParameterDirection.Input, 255);
            dbparams.Add("@OtherTin", request.OtherTin, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@CACNumber", request.CACRegistrationNo, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@RegistrationNo", request.RegistrationNumber, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@RegistrationDate", request.DateOfRegistration, DbType.DateTime, ParameterDirection.Input, 255);
            dbparams.Add("@Tin", request.TIN, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@Utin", request.UTIN, DbType.String, ParameterDirection.Input, 255);
            dbparams.Add("@AgentEmail", request.AgentEmail, DbType.String, ParameterDirection.Input, 255);

            dbparams.Add("@ErrMsg", null, DbType.String, ParameterDirection.Output, 50);
            dbparams.Add("@ErrId", null, DbType.Int32, ParameterDirection.Output, 2);

            await _dapper.ExecuteAsync("[dbo].[UpdateAgentDetails]", dbparams, CommandType.StoredProcedure, _appSettings.DefaultConnection!);

            // As in HandleFullUpdate, Succeeded is true whenever the procedure runs, and @ErrMsg
            // carries its outcome.
            return new Response<string>
            {
                Succeeded = true,
                Message = dbparams.Get<string>("@ErrMsg")
            };
        }
        else
        {
            // The agent is found through the taxpayer's TaxAgentReferenceNumber and must have the
            // TaxAgent billing category.
            TaxAgent? taxagent = await _context.TaxAgents.Where(x => x.TaxAgentReferenceNumber == taxpayerRegister.TaxAgentReferenceNumber && x.BillingCategory == BillingCategory.TaxAgent).FirstOrDefaultAsync();
            if (taxagent == null)
            {
                return new Response<string>
                {
                    Succeeded = false,
                    Message = "Agent Details Not Found"
                };
            }

            taxagent.CacRegistrationNumber = request.CACRegistrationNo;
            taxagent.OrganizationName = request.OrganizationName;
            taxagent.Street = request.Street;
            taxagent.City = request.City;
            taxagent.RegistrationNumber = request.RegistrationNumber;
            taxagent.DateAdded = request.DateOfRegistration;
            taxagent.Email = request.AgentEmail;

            // The TaxAgent edits above are still only in memory if this returns early, because the
            // save comes last. This method writes nothing unless the agent contact also exists.
            AgentContact? agentContact = await _context.AgentContacts.Where(x => x.TaxAgentReferenceNumber == taxpayerRegister.TaxAgentReferenceNumber).FirstOrDefaultAsync();

            if (agentContact == null)
            {
                return new Response<string>
                {
                    Succeeded = false,
                    Message = "Agent Contact Not Found"
                };
            }
            // Built the same way as the stored-procedure @Name, with a space left for each null
            // part.
            agentContact.Name = request.SurName + " " + request.FirstName + " " + request.OtherName;
            agentContact.SurName = request.SurName;
            agentContact.FirstName = request.FirstName;
            agentContact.OtherName = request.OtherName;
            agentContact.Street = request.Street;
            agentContact.City = request.City;
            agentContact.MobilePhone = request.PhoneNo;
            agentContact.ForeignPhone = request.ForeignNo;
            agentContact.InternationalPhone = request.IntNo;
            agentContact.StateId = request.StateId;
            agentContact.LGAId = request.LgaId;
            agentContact.TownId = request.TownId;
            agentContact.CountryId = request.CountryId;


            // The taxpayer record is aligned with the agent values: Street becomes
            // ResidentialAddress and AgentEmail becomes the payer Email.
            taxpayerRegister.StateResidenceId = request.StateId;
            taxpayerRegister.LgaResidenceId = request.LgaId;
            taxpayerRegister.TaxOfficeId = request.RevenueOfficeID;
            taxpayerRegister.CountryResidenceId = request.CountryId;


            taxpayerRegister.Surname = request.SurName;
            taxpayerRegister.FirstName = request.FirstName;
            taxpayerRegister.OtherName = request.OtherName;
            taxpayerRegister.ResidentialAddress = request.Street;
            taxpayerRegister.Email = request.AgentEmail;

            // A single save writes the agent, contact and taxpayer edits together. A count of zero
            // falls through to "Update Failed".
            if (await _context.SaveChangeAsync(cancellationToken) > 0)
            {
                return new Response<string>
                {
                    StatusId = 1,

                    Succeeded = true,
                    Message = "Updated Successfully"
                };
            }
        }

        return new Response<string>
        {
            StatusId = -1,
            Succeeded = false,
            Message = "Update Failed"
        };
    }

    /// <summary>
    /// Fixes the merchant to the configured MerchantCode and passes the result through
    /// SessionNullChecker.ObjectToString. The registrations' one-argument calls bind here, because
    /// C# prefers the overload that needs no default argument.
    /// </summary>
    private async Task<string> GeneratePayerUtinAsync(int sentPayerType)
    {
        return SessionNullChecker.ObjectToString(await GeneratePayerUtinAsync(sentPayerType, _appSettings.MerchantCode));
    }

    public async Task<Response<List<StateDto>>> GetStateListAsync(GetStateListQuery request, CancellationToken cancellationToken)
    {
        var response = new Response<List<StateDto>>();

        try
        {
            List<StateDto> lstResultDto = new List<StateDto>();

            // An empty table is reported as Succeeded false with an empty, non-null list. The
            // country, LGA and town lookups follow the same convention.
            var stateInfoRecords = await _context.States.ToListAsync(cancellationToken).ConfigureAwait(false);
            if (!stateInfoRecords.Any())
            {
                response.Succeeded = false;
                response.Message = "Record not found.";
                response.Data = lstResultDto;
                return response;
            }

            lstResultDto = _mapper.Map<List<StateDto>>(stateInfoRecords);
            response.Succeeded = true;
            response.Message = "Record found.";
            response.Data = lstResultDto;
        }
        catch (Exception ex)
        {
            // Only this lookup catches errors: Succeeded keeps its default, and the inner message
            // is preferred over the outer one. The other lookups let exceptions propagate to the
            // caller.
            response.Message = ex.InnerException?.Message ?? ex.Message;
        }
        return response;

    }

    public async Task<Response<List<CountryDto>>> GetCountryListAsync(GetCountryListQuery request, CancellationToken cancellationToken)
    {
        List<CountryDto> lstResultDto = new List<CountryDto>();
        var response = new Response<List<CountryDto>>();

        // Loads every country with no filter.
        var countryInfoRecords = await _context.Countries.ToListAsync(cancellationToken).ConfigureAwait(false);
        if (!countryInfoRecords.Any())
        {
            response.Succeeded = false;
            response.Message = "Record not found.";
            response.Data = lstResultDto;
            return response;
        }

        lstResultDto = _mapper.Map<List<CountryDto>>(countryInfoRecords);
        response.Succeeded = true;
        response.Message = "Record found.";
        response.Data = lstResultDto;
        return response;
    }

    public async Task<Response<List<LgaDto>>> GetAllLgaListByStateIdAsync(GetLgaListByStateIdQuery request, CancellationToken cancellationToken)
    {
        List<LgaDto> lstResultDto = new List<LgaDto>();
        var response = new Response<List<LgaDto>>();

        // Filters LGAs by the requested StateId. An unknown state yields "Record not found."
        // rather than an error.
        var lgaInfoRecords = await _context.Lgas.Where(x => x.StateId == request.StateId).ToListAsync(cancellationToken).ConfigureAwait(false);
        if (!lgaInfoRecords.Any())
        {
            response.Succeeded = false;
            response.Message = "Record not found.";
            response.Data = lstResultDto;
            return response;
        }

        lstResultDto = _mapper.Map<List<LgaDto>>(lgaInfoRecords);
        response.Succeeded = true;
        response.Message = "Record found.";
        response.Data = lstResultDto;
        return response;
    }

    public async Task<Response<List<TownDto>>> GetAllTownListByLgaIdAsync(GetTownListByLgaIdQuery request, CancellationToken cancellationToken)
    {
        List<TownDto> lstResultDto = new List<TownDto>();
        var response = new Response<List<TownDto>>();

        // Filters towns by the requested lgaId. An LGA with no towns gives the same not-found
        // response with an empty list.
        var townInfoRecords = await _context.Towns.Where(x => x.LgaId == request.lgaId).ToListAsync(cancellationToken).ConfigureAwait(false);
        if (!townInfoRecords.Any())
        {
            response.Succeeded = false;
            response.Message = "Record not found.";
            response.Data = lstResultDto;
            return response;
        }

        lstResultDto = _mapper.Map<List<TownDto>>(townInfoRecords);
        response.Succeeded = true;
        response.Message = "Record found.";
        response.Data = lstResultDto;
        return response;
    }
}
