/*
 * Registers individual payers and tax agents in two stages, updates agent details, and answers
 * pull queries for registered payers and agents. The first stage writes a TaxpayerTemp row, filled
 * from the newest earlier row with the same taxpayer number when GetTaxPayerCompiledData finds one
 * and from the request otherwise, with a UTIN reused or generated. The second stage takes a row
 * whose Isproccessed flag is false, builds a Taxpayer or TaxAgent plus an Address from it, and
 * sets the flag so later lookups skip it. Data access goes through the shared EF Core _context,
 * except one bulk agent pull run through _dapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Application.Interfaces;
using Application.Models;
using Application.Dtos;
using System.Threading;
using Application;
using Microsoft.Data.SqlClient;
using System.Dynamic;
using System.Data;
using System.Text;
using Application.Commands;
using Application.Dtos.TaxPayer;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Application.Dtos.TaxAgent;
using Newtonsoft.Json;
using static Application.Dtos.InternalPayersDto;
using Infrastructure.Shared.Helpers;
using Application.Enums;
using OutsideEngines;
using System.Runtime.InteropServices;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {

        /// <summary>
        /// Returns the registered payer's UTIN, name and contacts. When an unprocessed TaxpayerTemp
        /// row carries the request's taxpayer number, that row supplies email and phone,
        /// SaveTaxPayerIndividual writes and notifies a further temp row, and the new Taxpayer and
        /// Address take name, location and revenue office from the pending row; both temp rows end
        /// up processed. Without such a row, the row SaveTaxPayerIndividual returns supplies the
        /// data and the Address gets location ids of 1. A failed SaveTaxPayerIndividual passes its
        /// message straight back, and exceptions from the saves in this method are not caught here.
        /// </summary>
        public async Task<Response<RegistrationResponseDto>> GetRegisteredIndividualPayer(CreateTaxPayerIndividualCommand request)
        {
            // Only rows not yet processed count as pending, and the match is on taxpayer number
            // alone, unlike CreateIndividualPayer, which also requires the email and phone to
            // match.
            var existData = await _context.TaxpayerTemp.Where(p => p.TaxpayerNo == request.Taxpayerno && !p.Isproccessed).FirstOrDefaultAsync();


            if (existData != null)
            {
                // The pending row's contacts overwrite the request's before the save, and the
                // response below reports these same pending values.
                request.Email = existData.EmailAddress;
                request.Telephoneno = existData.MobileNo;
                //These methods produce a UTIN and sends message to SMS and Email
                var taxPayer = await SaveTaxPayerIndividual(request);

                // On success Data is the TaxPayerTemp row just added; its His_Utin is the UTIN of
                // an existing Taxpayer when the compiled record's UTIN is already on one, and a
                // freshly generated UTIN otherwise.
                if (taxPayer.Succeeded)
                {
                    var recievedGeneratedUtin = taxPayer.Data.His_Utin;


                    // Status 1, type 3 and channel "06" are fixed here, and a null merchant code
                    // on the pending row becomes an empty string.
                    Taxpayer newTaxPayer = new Taxpayer
                    {
                        PayerUtin = recievedGeneratedUtin,
                        PayerName = existData.TaxpayerName,
                        TaxpayerStatusCode = 1,
                        TaxpayertypeCode = 3,
                        MerchantCode = existData.MerchantCode ?? "",
                        Isparent = false,
                        IsAttendentTo = false,
                        IsPrimary = false,
                        Isrequestflow = false,
                        Isrequestflow2 = false,
                        ChannelCode = "06",
                        DateCreated = DateTime.Now

                    };

                    // The Taxpayer is committed by itself before its Address is added; an
                    // exception from this save leaves the method, since nothing here catches it,
                    // and no address is written.
                    await _context.Taxpayers.AddAsync(newTaxPayer);
                    await _context.SaveChangesAsync();



                    // Country, state, LGA and revenue office ids are copied from the pending row
                    // as they are, whereas CreateIndividualPayer2 checks the same ids against the
                    // reference tables first.
                    Address newTaxPayerAddress = new Address
                    {
                        PayerUtin = newTaxPayer.PayerUtin,
                        CountryId = existData.CountryId,
                        StateId = existData.StateId,
                        LgaId = existData.LgaId,
                        Address1 = existData.Address1,
                        RevenueOfficeID = existData.RevenueOfficeId


                    };

                    await _context.Addresss.AddAsync(newTaxPayerAddress);

                    // The record saved above for this registration is processed along with the
                    // pending one, so no second pending record is left behind.
                    taxPayer.Data.Isproccessed = true;

                    // One save commits the Address together with the processed flag set on the row
                    // SaveTaxPayerIndividual added, because that entity is still tracked by this
                    // same context.
                    var entitysvd = await _context.SaveChangesAsync();

                    // Reloading by id returns the instance existData already refers to, because
                    // the context tracks it; setting the flag and saving stops the next call with
                    // this number from finding the row as pending and registering the payer again.
                    TaxPayerTemp tempfindforupdate = _context.TaxpayerTemp.Where(p => p.TaxpayertempId.Equals(existData.TaxpayertempId)).FirstOrDefault();
                    if (tempfindforupdate != null)
                    {
                        tempfindforupdate.Isproccessed = true;

                        var dodbUpdate = await _context.SaveChangesAsync();
                    }


                    // A null revenue office id on the pending row is reported as 0 and a null name
                    // as an empty string; City is left blank.
                    var returdata = new RegistrationResponseDto
                    {
                        TaxpayerId = newTaxPayer.PayerUtin,
                        TaxpayerName = newTaxPayer.PayerName,
                        Telephoneno = existData.MobileNo,
                        Email = existData.EmailAddress,
                        Address = existData.Address1,
                        City = "",
                        RevenueOfficeId = existData.RevenueOfficeId ?? 0,
                        RevenueOfficeName = existData.RevenueOfficeName ?? "",
                    };

                    return await Response<RegistrationResponseDto>.SuccessAsync(returdata, "Registration Successful");
                }
                return await Response<RegistrationResponseDto>.FailAsync(taxPayer.Message);
            }
            // No pending row: SaveTaxPayerIndividual still writes and notifies a temp row, built
            // from the newest processed row with this number if one exists and from the request
            // otherwise, and its returned row supplies the Taxpayer fields below.
            var proceedIfInvalid = await SaveTaxPayerIndividual(request);

            // On success Data is the temp row just saved; its merchant code is copied as is,
            // without the empty-string default used in the pending branch.
            if (proceedIfInvalid.Succeeded)
            {
                var recievedGeneratedUtin = proceedIfInvalid.Data.His_Utin;


                Taxpayer newTaxPayer = new Taxpayer
                {
                    PayerUtin = recievedGeneratedUtin,
                    PayerName = proceedIfInvalid.Data.TaxpayerName,
                    TaxpayerStatusCode = 1,
                    TaxpayertypeCode = 3,
                    MerchantCode = proceedIfInvalid.Data.MerchantCode,
                    Isparent = false,
                    IsAttendentTo = false,
                    IsPrimary = false,
                    Isrequestflow = false,
                    Isrequestflow2 = false,
                    ChannelCode = "06",
                    DateCreated = DateTime.Now

                };

                await _context.Taxpayers.AddAsync(newTaxPayer);
                await _context.SaveChangesAsync();



                // This Address gets location ids of 1 and no revenue office, while the response
                // below reports revenue office 1 with a blank name. No temp row is marked
                // processed on this path, so the row just saved stays pending and the next call
                // with this number takes the branch above.
                Address newTaxPayerAddress = new Address
                {
                    PayerUtin = newTaxPayer.PayerUtin,
                    CountryId = 1,
                    StateId = 1,
                    LgaId = 1,
                    Address1 = proceedIfInvalid.Data.Address1,
                    RevenueOfficeID = null


                };

                await _context.Addresss.AddAsync(newTaxPayerAddress);

                var entitysvd = await _context.SaveChangesAsync();


                var returdata = new RegistrationResponseDto
                {
                    TaxpayerId = newTaxPayer.PayerUtin,
                    TaxpayerName = newTaxPayer.PayerName,
                    Telephoneno = proceedIfInvalid.Data.MobileNo,
                    Email = proceedIfInvalid.Data.EmailAddress,
                    Address = proceedIfInvalid.Data.Address1,
                    City = "",
                    RevenueOfficeId = 1,
                    RevenueOfficeName = "",
                };

                return await Response<RegistrationResponseDto>.SuccessAsync(returdata, "Registration Successful");
            }

            // The text is SaveTaxPayerIndividual's own, either its confirmation failure or the
            // fixed message from its catch.
            return await Response<RegistrationResponseDto>.FailAsync(proceedIfInvalid.Message);
        }




        /// <summary>
        /// Writes one TaxpayerTemp row for the request's taxpayer number, notifies the payer, and
        /// returns that row. Details come from GetTaxPayerCompiledData with unprocessed rows
        /// included; the record's UTIN is kept when a Taxpayer already has it and replaced by a new
        /// personal-type UTIN otherwise. With no record, the request's name, number, merchant code,
        /// email and phone are used and both address lines become "N/A". Any exception is written
        /// to the console and turned into a fixed failure message, with rows already saved left in
        /// place.
        /// </summary>
        public async Task<Response<TaxPayerTemp>> SaveTaxPayerIndividual(CreateTaxPayerIndividualCommand request)
        {


            try
            {

                // Only the taxpayer number is given and unprocessed rows are included, so a
                // pending row for the same number can itself be the compiled record.
                var queryallData = await GetTaxPayerCompiledData(request.Taxpayerno, null, null, true);

                var result = queryallData.Data;

                if (result != null)
                {
                    // Example: an earlier temp row whose UTIN was never used for a Taxpayer gets a
                    // newly generated UTIN here, while one whose UTIN is on a Taxpayer keeps it.
                    var generatedUtin = await _context.Taxpayers.Where(x => x.PayerUtin.Equals(result.His_Utin)).Select(x => x.PayerUtin).FirstOrDefaultAsync();

                    if (generatedUtin != null)
                    {
                        result.His_Utin = generatedUtin;
                    }
                    else
                    {
                        var recievedGeneratedUtin = await GeneratePayerUtinAsync((int)PayerType.Personal);

                        result.His_Utin = recievedGeneratedUtin;
                    }

                }
                else
                {
                    // With no record, the generated UTIN goes onto a record built from the request
                    // fields alone.
                    var recievedGeneratedUtin = await GeneratePayerUtinAsync((int)PayerType.Personal);

                    // The merchant code serves as both merchant code and branch, each defaulting
                    // to an empty string when the request has none.
                    result = new ViewTaxPayerDto
                    {
                        His_Utin = recievedGeneratedUtin,
                        Taxpayername = request.Taxpayername,
                        MerchantCode = request.MerchantCode ?? "",
                        Tin = request.Taxpayerno,
                        Email = request.Email,
                        EmailAddress = request.Email,
                        MobileNo = request.Telephoneno,
                        Telephoneno = request.Telephoneno,
                        Address1 = "N/A",
                        Address2 = "N/A",
                        Branch = request.MerchantCode ?? "",



                    };
                }



                // Name, email, phone and address come from the compiled record when there is one,
                // so they can differ from the request's; location and revenue office ids are fixed
                // at 1 and the revenue office name takes the state of residence. Doi and Icno are
                // stored as text: a null date or number becomes an empty string, which
                // GetTaxPayerCompiledData reads back as null.
                TaxPayerTemp taxPayerTemp = new TaxPayerTemp
                {
                    TaxpayerName = result.Taxpayername,
                    TaxpayerNo = request.Taxpayerno,
                    EmailAddress = result.Email,
                    TaxpayerStatusCode = 1,
                    TaxpayerTypeCode = 3,
                    Address1 = result.Address1,
                    City = "",
                    Zipcode = "x",
                    MobileNo = result.MobileNo,
                    LgaId = 1,
                    StateId = 1,
                    CountryId = 1,
                    MerchantCode = result.MerchantCode,
                    Isparent = false,
                    IsattendentTo = false,
                    Isprimary = false,
                    ChannelCode = "06", //06 for sfs
                    Branch = result.MerchantCode,
                    IsRequestFlow = false,
                    IsRequestFlow2 = false,
                    ClassificationDefined = false,
                    RevenueOfficeId = 1,
                    RevenueOfficeName = result.Stateofresidence,

                    His_Utin = result.His_Utin,
                    Dateofbirth = result.Dateofbirth,
                    Nationality = result.Nationality,
                    Stateoforigin = result.Stateoforigin,
                    Stateofresidence = result.Stateofresidence,
                    Marital_Status = result.Marital_Status,
                    Occupationdesc = result.Occupationdesc,
                    Occupationcode = result.Occupationcode,
                    Sectorcode = result.Sectorcode,
                    Uscc = result.Uscc,
                    Lgacode = result.Lgacode,
                    Statecode = result.Statecode,
                    Countrycode = result.Countrycode,
                    Naics2017 = result.Naics2017,
                    Sex = result.Sex,
                    InlandRevCode = result.InlandRevCode,
                    Dateofincorporation = result.Dateofincorporation,
                    Rccnno = result.Rccnno,
                    Salastatusdesc = result.Salastatusdesc,
                    Doi = result.Doi.ToString(),
                    Poi = result.Poi,
                    Lod = null,
                    Lop = null,
                    Des = result.Des,
                    Vatnumber = result.Vatnumber,
                    Icno = result.Icno.ToString(),
                    Cacn = result.Cacn,
                    Relationshipresponsibilitycode = result.Relationshipresponsibilitycode,
                    Relationshipresponsibilitydesc = result.Relationshipresponsibilitydesc,
                    Relationshipauthorityno = result.Relationshipauthorityno,
                    AlternatePhoneNo = ""

                };

                await _context.TaxpayerTemp.AddAsync(taxPayerTemp);
                // Committing before the lookup and the notifications gives the row its
                // TaxpayertempId; a failure after this point leaves the row saved.
                await _context.SaveChangesAsync();

                // Confirms the save by taking the newest row with this email and phone; when
                // nothing matches the id is 0 and a failure is returned, although the row was
                // already added.
                var find = await _context.TaxpayerTemp.Where(p => p.EmailAddress.Equals(result.Email) && p.MobileNo.Equals(result.MobileNo))
                                                              .OrderByDescending(x => x.TaxpayertempId)
                                                              .Select(x => x.TaxpayertempId)
                                                              .FirstOrDefaultAsync();


                if (find == 0)
                    return await Response<TaxPayerTemp>.FailAsync("An error occured");


                // Rows built above have ClassificationDefined false and channel "06", so this test
                // passes for them and the notifications below run; each one goes out only when its
                // email address or mobile number is not blank.
                if (!taxPayerTemp.ClassificationDefined && taxPayerTemp.ChannelCode != "08")
                {
                    if (!string.IsNullOrWhiteSpace(taxPayerTemp.EmailAddress))
                    {
                        string recievedGeneratedUtin = taxPayerTemp.His_Utin!;

                        // The message texts come from GeneralMessageMailer using the payer's name,
                        // taxpayer number and UTIN; the email and SMS branches each build their
                        // own copy.
                        var returnedMsgClass = GeneralMessageMailer.GeneralDetailsMessage(taxPayerTemp.TaxpayerName!,
                                              taxPayerTemp.TaxpayerNo!, recievedGeneratedUtin);

                        // The send results are kept in locals but not inspected, so the response
                        // does not depend on delivery; an exception from a send, though, reaches
                        // the catch, and the caller sees a failure for a row that is already
                        // saved.
                        var sendMailResponse = await _emailService.SendMailAsync(new MailRequest()
                        {
                            FromEmail = "info@taxoffice.example",
                            Subject = "Notification",
                            Body = returnedMsgClass.emailbody,
                            ToEmail = taxPayerTemp.EmailAddress,
                            DisplayName = taxPayerTemp.TaxpayerName,

                        });
                    }


                    //send sms to taxpayer
                    if (!string.IsNullOrWhiteSpace(taxPayerTemp.MobileNo))
                    {
                        var recievedGeneratedUtin = taxPayerTemp.His_Utin!;
                        var returnedMsgClass = GeneralMessageMailer.GeneralDetailsMessage(taxPayerTemp.TaxpayerName!,
                                             taxPayerTemp.TaxpayerNo!, recievedGeneratedUtin);

                        var sndSmsResult = await NetSms.SendSmsAsync(taxPayerTemp.MobileNo, "Tax Notification", returnedMsgClass.smsbody);
                    }
                }

                return await Response<TaxPayerTemp>.SuccessAsync(taxPayerTemp);

            }
            catch (Exception exx)
            {
                // Only the exception message reaches the console; the caller gets the fixed text
                // below instead.
                Console.WriteLine(exx.Message);
                return await Response<TaxPayerTemp>.FailAsync("Processing Payer Registration Failed");
            }
        }

        /// <summary>
        /// Compiles what the office already holds for a payer from its latest registration record
        /// (TaxpayerTemp), matched on the taxpayer number, mobile number or RC number given (null
        /// criteria are skipped). Records not yet processed count only when includeUnprocessed is
        /// set. Data stays null and Succeeded false when no record matches.
        /// </summary>
        private async Task<Response<ViewTaxPayerDto>> GetTaxPayerCompiledData(string taxpayerNo, string mobileNo, string rccNo, bool includeUnprocessed)
        {
            // Example: with includeUnprocessed false, taxpayerNo "A1" and the other two criteria
            // null, only processed rows numbered "A1" qualify and the one with the highest
            // TaxpayertempId wins; with all three criteria null no row can match.
            var record = await _context.TaxpayerTemp
                .Where(x => (includeUnprocessed || x.Isproccessed)
                            && ((taxpayerNo != null && x.TaxpayerNo == taxpayerNo)
                                || (mobileNo != null && x.MobileNo == mobileNo)
                                || (rccNo != null && x.Rccnno == rccNo)))
                .OrderByDescending(x => x.TaxpayertempId)
                .FirstOrDefaultAsync();

            // The message names the first non-null criterion, in the order taxpayer number, mobile
            // number, RC number.
            if (record == null)
                return new Response<ViewTaxPayerDto>(null, false, "No registration record found for " + (taxpayerNo ?? mobileNo ?? rccNo));

            // Doi and Icno are text on the row and are parsed back here; empty or unparsable text
            // gives null, so an Icno of "123" becomes 123 and one of "" becomes null. Email and
            // mobile number each fill both of their paired DTO fields.
            return new Response<ViewTaxPayerDto>(new ViewTaxPayerDto
            {
                His_Utin = record.His_Utin,
                Tin = record.TaxpayerNo,
                Taxpayername = record.TaxpayerName,
                FirstName = record.FirstName,
                Surname = record.Surname,
                OtherNames = record.OtherName,
                MerchantCode = record.MerchantCode,
                Branch = record.Branch,
                Email = record.EmailAddress,
                EmailAddress = record.EmailAddress,
                MobileNo = record.MobileNo,
                Telephoneno = record.MobileNo,
                Address1 = record.Address1,
                Address2 = record.Address2,
                Dateofbirth = record.Dateofbirth,
                Sex = record.Sex,
                Marital_Status = record.Marital_Status,
                Nationality = record.Nationality,
                Stateoforigin = record.Stateoforigin,
                Stateofresidence = record.Stateofresidence,
                Statecode = record.Statecode,
                Lgacode = record.Lgacode,
                Countrycode = record.Countrycode,
                Occupationcode = record.Occupationcode,
                Occupationdesc = record.Occupationdesc,
                Sectorcode = record.Sectorcode,
                Naics2017 = record.Naics2017,
                Uscc = record.Uscc,
                InlandRevCode = record.InlandRevCode,
                Dateofincorporation = record.Dateofincorporation,
                Rccnno = record.Rccnno,
                Cacn = record.Cacn,
                Salastatusdesc = record.Salastatusdesc,
                Doi = DateTime.TryParse(record.Doi, out var doi) ? doi : null,
                Poi = record.Poi,
                Des = record.Des,
                Vatnumber = record.Vatnumber,
                Icno = long.TryParse(record.Icno, out var icno) ? icno : null,
                Relationshipresponsibilitycode = record.Relationshipresponsibilitycode,
                Relationshipresponsibilitydesc = record.Relationshipresponsibilitydesc,
                Relationshipauthorityno = record.Relationshipauthorityno
            });
        }







        /// <summary>
        /// Creates a tax agent for an individual payer. A pending row matching taxpayer number,
        /// email and phone goes to CreateIndividualPayer2, whose failure is returned as is and
        /// whose success is replaced by an echo of the request. With no such row,
        /// SaveTaxPayerIndividual2 only writes a temp row and its result is returned with
        /// TaxpayerTypeCode "03", so no agent is made on that path; CreateIndividualPayer2, in the
        /// same situation, saves the row and then converts it in one call.
        /// </summary>
        public async Task<Response<CreateTaxPayerIndividualCommand>> CreateIndividualPayer(CreateIndividualPayerCommand request, CancellationToken cancellationToken)
        {



            // A pending row has to match number, email and phone exactly; a row for the same
            // number with other contacts is not taken, and the save path below then writes another
            // row.
            var existData = await _context.TaxpayerTemp.Where(p => p.TaxpayerNo == request.TaxPayerNo && !p.Isproccessed && p.EmailAddress == request.EmailAddress && p.MobileNo == request.Telephone).FirstOrDefaultAsync();


            if (existData != null)
            {
                //These methods produce a UTIN and sends message to SMS and Email
                var created = await this.CreateIndividualPayer2(request, cancellationToken);
                if (!created.Succeeded)
                    return created;

                // The echo leaves out the UTIN and classification that CreateIndividualPayer2
                // returned.
                return await Response<CreateTaxPayerIndividualCommand>.SuccessAsync(new CreateTaxPayerIndividualCommand
                {
                    MerchantCode = request.MerchantCode,
                    Mid = request.Mid,
                    Taxpayerno = request.TaxPayerNo,
                    Taxpayername = request.TaxpayerName,
                    BusinessLocation = request.BusinessLocation,
                    BusinessSector = request.BusinessSector,
                    Zipcode = request.Zipcode,
                    LgaId = request.LgaId,
                    StateId = request.StateId,
                    CountryId = request.CountryId,
                    Address1 = request.Address1,
                    Address2 = request.Address2,
                    Email = request.EmailAddress,
                    Telephoneno = request.Telephone
                    
                }); ;

            }

            var proceedIfInvalid = await this.SaveTaxPayerIndividual2(request);
            if (proceedIfInvalid.Succeeded)
                proceedIfInvalid.Data.TaxpayerTypeCode = "03";

            return proceedIfInvalid;
        }





        /// <summary>
        /// Same first stage as SaveTaxPayerIndividual, for CreateIndividualPayerCommand, with three
        /// differences: email, phone and both address lines come from the request even when a
        /// compiled record exists, no notification is sent, and the result is a command carrying
        /// the UTIN instead of the row. Storing the request's number, email and phone is what lets
        /// the pending-row lookups in CreateIndividualPayer and CreateIndividualPayer2 find this
        /// row afterwards.
        /// </summary>
        public async Task<Response<CreateTaxPayerIndividualCommand>> SaveTaxPayerIndividual2(CreateIndividualPayerCommand request)
        {


            try
            {

                // The task is not awaited; reading Result blocks until it finishes, and an
                // exception inside it arrives wrapped in an AggregateException, which the catch
                // below still handles.
                var queryallData = GetTaxPayerCompiledData(request.TaxPayerNo, null, null, true);


                var result = queryallData.Result.Data;
                TaxPayerTemp taxPayerTemp;


                if (result != null)
                {
                    // As in SaveTaxPayerIndividual, the compiled record's UTIN is kept only when a
                    // Taxpayer already has it; otherwise a new personal-type UTIN is generated.
                    var generatedUtin = await _context.Taxpayers.Where(x => x.PayerUtin.Equals(result.His_Utin)).Select(x => x.PayerUtin).FirstOrDefaultAsync();

                    if (generatedUtin != null)
                    {
                        result.His_Utin = generatedUtin;
                    }
                    else
                    {
                        var recievedGeneratedUtin = await GeneratePayerUtinAsync((int)PayerType.Personal);
                        result.His_Utin = recievedGeneratedUtin;
                    }
                }
                else
                {
                    var recievedGeneratedUtin = await GeneratePayerUtinAsync((int)PayerType.Personal);

                    result = new ViewTaxPayerDto
                    {
                        His_Utin = recievedGeneratedUtin,
                        Taxpayername = request.TaxpayerName,
                        MerchantCode = request.MerchantCode ?? "",
                        Tin = request.TaxPayerNo,
                        Email = request.EmailAddress,
                        EmailAddress = request.EmailAddress,
                        MobileNo = request.Telephone,
                        Telephoneno = request.Telephone,
                        Address1 = "N/A",
                        Address2 = "N/A",
                        Branch = request.MerchantCode ?? "",



                    };
                }



                 taxPayerTemp = new TaxPayerTemp
                {
                    TaxpayerName = result.Taxpayername,
                    TaxpayerNo = request.TaxPayerNo,
                    EmailAddress = request.EmailAddress,
                    TaxpayerStatusCode = 1,
                    TaxpayerTypeCode = 3,
                    Address1 = request.Address1,
                    Address2 = request.Address2,
                    City = "",
                    Zipcode = "x",
                    MobileNo = request.Telephone,
                    LgaId = 1,
                    StateId = 1,
                    CountryId = 1,
                    MerchantCode = result.MerchantCode,
                    Isparent = false,
                    IsattendentTo = false,
                    Isprimary = false,
                    ChannelCode = "06", //06 for sfs
                    Branch = result.MerchantCode,
                    IsRequestFlow = false,
                    IsRequestFlow2 = false,
                    ClassificationDefined = false,
                    RevenueOfficeId = 1,
                    RevenueOfficeName = result.Stateofresidence,

                    His_Utin = result.His_Utin,
                    Dateofbirth = result.Dateofbirth,
                    Nationality = result.Nationality,
                    Stateoforigin = result.Stateoforigin,
                    Stateofresidence = result.Stateofresidence,
                    Marital_Status = result.Marital_Status,
                    Occupationdesc = result.Occupationdesc,
                    Occupationcode = result.Occupationcode,
                    Sectorcode = result.Sectorcode,
                    Uscc = result.Uscc,
                    Lgacode = result.Lgacode,
                    Statecode = result.Statecode,
                    Countrycode = result.Countrycode,
                    Naics2017 = result.Naics2017,
                    Sex = result.Sex,
                    InlandRevCode = result.InlandRevCode,
                    Dateofincorporation = result.Dateofincorporation,
                    Rccnno = result.Rccnno,
                    Salastatusdesc = result.Salastatusdesc,
                    Doi = result.Doi.ToString(),
                    Poi = result.Poi,
                    Lod = null,
                    Lop = null,
                    Des = result.Des,
                    Vatnumber = result.Vatnumber,
                    Icno = result.Icno.ToString(),
                    Cacn = result.Cacn,
                    Relationshipresponsibilitycode = result.Relationshipresponsibilitycode,
                    Relationshipresponsibilitydesc = result.Relationshipresponsibilitydesc,
                    Relationshipauthorityno = result.Relationshipauthorityno,
                    AlternatePhoneNo = ""

                };

                await _context.TaxpayerTemp.AddAsync(taxPayerTemp);
                await _context.SaveChangesAsync();

                // The row is confirmed by the request's email and phone, the same values it was
                // saved with; an id of 0 means nothing matched and leads to a failure response.
                var find = await _context.TaxpayerTemp.Where(p => p.EmailAddress.Equals(request.EmailAddress) && p.MobileNo.Equals(request.Telephone))
                                                              .OrderByDescending(x => x.TaxpayertempId)
                                                              .Select(x => x.TaxpayertempId)
                                                              .FirstOrDefaultAsync();


                if (find == 0)
                    return await Response<CreateTaxPayerIndividualCommand>.FailAsync("An error occured");


                // UTIN and merchant code come from the saved row; every other field echoes the
                // request.
                return await Response<CreateTaxPayerIndividualCommand>.SuccessAsync(new CreateTaxPayerIndividualCommand
                {
                   UTIN = taxPayerTemp.His_Utin,
                   MerchantCode = taxPayerTemp.MerchantCode,
                    Mid = request.Mid,
                    Taxpayerno = request.TaxPayerNo,
                    Taxpayername = request.TaxpayerName,
                    BusinessLocation = request.BusinessLocation,
                    BusinessSector = request.BusinessSector,
                    Zipcode = request.Zipcode,
                    LgaId = request.LgaId,
                    StateId = request.StateId,
                    CountryId = request.CountryId,
                    Address1 = request.Address1,
                    Address2 = request.Address2,
                    Email = request.EmailAddress,
                    Telephoneno = request.Telephone

                });

            }
            catch (Exception exx)
            {
                Console.WriteLine(exx.Message);
                return await Response<CreateTaxPayerIndividualCommand>.FailAsync("Processing Payer Registration Failed");
            }
        }


        /// <summary>
        /// Second stage for individual agents: converts the pending TaxpayerTemp row matching the
        /// request's taxpayer number, email and phone into a TaxAgent with an Address. State, LGA,
        /// country and revenue office ids are checked against the reference tables, the profile
        /// goes to the reclassification rules, a returned class is written onto the row, and the
        /// agent, address and processed flag are saved. With no pending row it first saves one
        /// through SaveTaxPayerIndividual2 and then calls itself. Exceptions are not caught in this
        /// method.
        /// </summary>
        public async Task<Response<CreateTaxPayerIndividualCommand>> CreateIndividualPayer2(CreateIndividualPayerCommand request, CancellationToken cancellationToken)
        {


            // The Address gathers each id as its check passes, and later the agent's UTIN and id;
            // it is added only when the agent save yields a positive id.
            var address = new Address();

            // The same three-field pending match as in CreateIndividualPayer, so a row found there
            // is found again here.
            var existData = await _context.TaxpayerTemp.Where(p => p.TaxpayerNo == request.TaxPayerNo && !p.Isproccessed && p.EmailAddress == request.EmailAddress && p.MobileNo == request.Telephone).FirstOrDefaultAsync();


            if (existData != null)
            {
                
                StringBuilder sbErrorString = new StringBuilder();

                // Verify supplied state exist in current country being managed
                var getState = _context.States.AsEnumerable().Where(x => x.StateId == existData.StateId).DefaultIfEmpty().FirstOrDefault();
                // AsEnumerable pulls the whole States table and filters it in memory;
                // DefaultIfEmpty followed by FirstOrDefault gives null when no state has the row's
                // StateId, which this test catches.
                if (getState == null || getState.StateId <= 0)
                    sbErrorString.Append("\n no state found in database");

                //Verify supplied state Local Government against LGA in database
                var getLga = _context.Lgas.AsEnumerable().Where(x => x.LgaId == existData.LgaId && x.StateId == existData.StateId).DefaultIfEmpty().FirstOrDefault();

                // The LGA has to match both its own id and the row's StateId, so an LGA that
                // exists under another state is reported as missing.
                if (getLga == null || getLga.LgaId <= 0)
                    sbErrorString.Append("\n no local government found in database neither it belongs to the selected state");


                // Country and revenue office are checked only once state and LGA have both passed,
                // so a row with a bad state reports just the state and LGA messages.
                if (getState != null && getState.StateId > 0 && getLga != null && getLga.LgaId > 0)
                {
                    address.StateId = getState.StateId;
                    address.LgaId = getLga.LgaId;

                    //Verify if supplied CountryID is in Country Database
                    var singleCountan = _context.Countries.AsEnumerable().Where(x => x.CountryId == existData.CountryId).DefaultIfEmpty().FirstOrDefault();
                    // Country and revenue office messages carry the rejected id; a country id of
                    // 9, for example, gives "Invalid Country Supplied -> 9".
                    if (singleCountan == null || singleCountan.CountryId <= 0)
                        sbErrorString.Append("\n Invalid Country Supplied -> " + existData.CountryId);
                    else
                        address.CountryId = singleCountan.CountryId;


                    //Verify if RevenueOfficeID is in RevenueOffice Database
                    var revenueOffice = _context.RevenueOffices.AsEnumerable().Where(x => x.RevenueOfficeId == existData.RevenueOfficeId).DefaultIfEmpty().FirstOrDefault();
                    if (revenueOffice == null || revenueOffice.RevenueOfficeId <= 0)
                        sbErrorString.Append("\n Invalid revenue Office Supplied -> " + existData.RevenueOfficeId);
                    else
                        address.RevenueOfficeID = revenueOffice.RevenueOfficeId;
                }

                // Each message starts with a newline and a space and runs well past two
                // characters, so any single failure is enough to return, and Trim strips the
                // leading newline; a missing state alone returns "no state found in database".
                if(sbErrorString.Length > 2)
                {
                    var sbErrMsg = sbErrorString.ToString();

                    return await Response<CreateTaxPayerIndividualCommand>.FailAsync(sbErrMsg.Trim()); //Toss Error MSg to Front End
                }


                //Check for ReclassCode Rule Validations

                var guidRule = Guid.NewGuid().ToString().Replace("-", "");
                var recievedGeneratedUtin = existData.His_Utin!;


                // The rules profile is an ExpandoObject holding a fresh GUID with its four hyphens
                // removed (32 hex characters) as reference number, the row's UTIN, the validated
                // state's code, occupation code 4545 marked primary, and null revenue office and
                // industry codes. getState cannot be null here, because a missing state returned
                // above.
                dynamic classifyTaxPayers = new ExpandoObject();
                classifyTaxPayers.TaxProfileReferenceNo = guidRule;
                classifyTaxPayers.UTIN = recievedGeneratedUtin;
                classifyTaxPayers.StateCode = getState.StateCode;
                classifyTaxPayers.RevenueOfficeCode = null;
                classifyTaxPayers.IndustryCode = null;
                classifyTaxPayers.OccupationCode = 4545;
                classifyTaxPayers.IsPrimaryOccupation = true;


                //Call ReclassRule
                var currentDynamicEntity = new BusinessDynamicFunction();
                classifyTaxPayers.ObjectProcessed = "Individual";
                // Passing the dynamic profile makes this call bind at run time, so resCode is
                // dynamic too and NewClassCode, OldClassCode, ErrMsg and IsRuleObtained are looked
                // up when used; a member the returned object lacks throws, and nothing in this
                // method catches it.
                var resCode = await currentDynamicEntity.QueueProfileToThirdPartyRules(classifyTaxPayers, "CallThirdPartyReclassRules");


                // Only a positive NewClassCode changes the row; with a null result or a code of 0
                // or less the row keeps its existing business type fields and the agent is created
                // without a new class.
                if (resCode != null && resCode.NewClassCode > 0)
                {
                    Domain.Entities.BusinessType currentTaxpayerType = _context.BusinessTypes.AsEnumerable().Where(x => x.BusinessTypeId ==  resCode.NewClassCode).DefaultIfEmpty().FirstOrDefault();

                    // A code with no matching BusinessType, or a type whose class is not found,
                    // ends the call with the rules' error message or a fixed one; nothing has been
                    // saved yet, so the row stays pending.
                    if (currentTaxpayerType == null || currentTaxpayerType.BusinessTypeId <= 0)
                        return await Response<CreateTaxPayerIndividualCommand>.FailAsync(resCode.ErrMsg ?? "Invalid reclassification");

                    var singleBusinessClass = await _context.BusinessTypeClass.FindAsync(currentTaxpayerType.BusinessClassId);

                    if (singleBusinessClass == null)
                        return await Response<CreateTaxPayerIndividualCommand>.FailAsync(resCode.ErrMsg ?? "Invalid reclassification");

                    if (currentTaxpayerType.BusinessClassId != null)
                        existData.BusinessClassName = singleBusinessClass.BusinessClassName;

                    existData.BusinessTypeId = resCode.NewClassCode;
                    existData.BusinessTypeName = currentTaxpayerType.BusinessTypeName;

                    // Example: old 12 and new 15 set BusinessTypeId 15, BusinessClassId to the new
                    // type's class and OldBusinessTypeId 12; old 15 and new 15 set
                    // OldBusinessTypeId 15 and leave BusinessClassId as it was.
                    if (resCode.OldClassCode != resCode.NewClassCode)
                    {
                        existData.BusinessClassId = currentTaxpayerType.BusinessClassId;
                        existData.OldBusinessTypeId = resCode.OldClassCode;
                    }
                    else if (resCode.OldClassCode == resCode.NewClassCode)
                    {
                        existData.OldBusinessTypeId = resCode.NewClassCode;
                    }
                }


                //These methods produce a UTIN and sends message to SMS and Email

                TaxAgent currTaxAgent = new TaxAgent
                {
                    TaxAgentTin = request.TaxPayerNo,
                    OrganizationName = request.TaxpayerName,
                    LandLine = existData.MobileNo,
                    MobileLine = existData.MobileNo,
                    Email = existData.EmailAddress,
                    ContactPerson = existData.PrincipalOfficerName,
                    Midname = existData.Mid,
                    Title = "N/A",
                    Surname = existData.PrincipalOfficerName,

                    Othername = request.TaxpayerTypeCode == "00" ? existData.PrincipalOfficerName : "N/A",
                    PaymentDueDate = DateTime.Now,
                    TaxAgentStatusCode = 1, //validated and not activated yet
                    AccountSourceCode = "08",
                    PreviousAgentStatusCode = 1,
                    TaxAgentStatedReturnDate = DateTime.Now.AddDays(14),
                    PrincipalOfficerName = existData.PrincipalOfficerName,
                    Mid = existData.Mid,
                    IsRequestFlow = false,
                    ChannelCode = "08",
                    Isregapproved = false,
                    Isportalapproved = false,
                    Isregreconfirmed = false,
                    IsregCompleted = false,
                    IsRegBillingDone = false,
                    IsRegReturnsDone = false,
                    International = false,
                    NotBilling = false,
                    IsReclassificationUpdated = false,
                    IscustomerConfirmed = false,
                    IsPaymentCompleted = false,
                    Iscombinablecustomer = false,
                    NotifiedNIAForSpecialStatus = false,
                    IsNewClassificationDone = false,
                    IsReclassificationSettingDone = false,
                    PrepayIsActive = false,
                    PrepayIsOverDue = false,
                    BusinessTypeId = existData.BusinessTypeId,
                    FinalUtin = existData.His_Utin

                };

               

                    // The agent takes TIN and name from the request and contacts, officer name and
                    // Mid from the pending row; Othername is the officer name only for request
                    // type code "00" and "N/A" otherwise, the stated return date is fourteen days
                    // from now, and FinalUtin is the row's UTIN, which links the Address and
                    // UpdateIndividualPayer to this agent.
                    _context.TaxAgents.Add(currTaxAgent);

                    await _context.SaveChangesAsync();

                    // The agent is saved alone first so that its TaxAgentId can be read for the
                    // Address; when the id is not positive, no address is added.
                    if (currTaxAgent.TaxAgentId > 0)
                    {
                        address.PayerUtin = currTaxAgent.FinalUtin;
                        address.TaxAgentId = currTaxAgent.TaxAgentId;
                        address.Address1 = existData.Address1;

                        _context.Addresss.Add(address);
                    }

                    // Because existData is tracked by this context, this query returns that same
                    // instance, so the classification copies below restate values already set on
                    // it and the new change is Isproccessed.
                    TaxPayerTemp taxPayerTemp = _context.TaxpayerTemp.Where(p => p.TaxpayertempId.Equals(existData.TaxpayertempId)).FirstOrDefault();
                    if (taxPayerTemp != null)
                    {
                        taxPayerTemp.Isproccessed = true;
                        taxPayerTemp.BusinessClassName = existData.BusinessClassName;
                        taxPayerTemp.BusinessTypeId = existData.BusinessTypeId;
                        taxPayerTemp.BusinessTypeName = existData.BusinessTypeName;
                        // With no rules result both sides are null and compare equal, so the
                        // second branch runs and keeps OldBusinessTypeId as it was.
                        if(resCode?.OldClassCode != resCode?.NewClassCode)
                        {
                            taxPayerTemp.BusinessClassId = existData.BusinessClassId;
                            taxPayerTemp.OldBusinessTypeId = existData.OldBusinessTypeId;
                        }
                        else if (resCode?.OldClassCode == resCode?.NewClassCode)
                        {
                            taxPayerTemp.OldBusinessTypeId = existData.OldBusinessTypeId;
                        }
                    }

                    // This save commits the Address and the processed flag together; without it
                    // the row would still be pending and a repeat call would create a second agent
                    // from it.
                    await _context.SaveChangesAsync();

                // ReclassCode is 0 and ReclassStatus false when the rules returned nothing;
                // TaxpayerTypeCode is the row's numeric code as text, giving "3" for rows written
                // by the save methods in this class.
                return await Response<CreateTaxPayerIndividualCommand>.SuccessAsync(new CreateTaxPayerIndividualCommand
                {
                    MerchantCode = request.MerchantCode,
                    Mid = request.Mid,
                    Taxpayerno = request.TaxPayerNo,
                    Taxpayername = request.TaxpayerName,
                    BusinessLocation = request.BusinessLocation,
                    BusinessSector = request.BusinessSector,
                    Zipcode = request.Zipcode,
                    LgaId = request.LgaId,
                    StateId = request.StateId,
                    CountryId = request.CountryId,
                    Address1 = request.Address1,
                    Address2 = request.Address2,
                    Email = request.EmailAddress,
                    Telephoneno = request.Telephone,
                    MaritalStatus = request.MaritalStatus,
                    Sex = request.Sex,
                    Icno = request.Icno,
                    BusinessClassID = existData.BusinessClassId,
                    BusinessTypeID = existData.BusinessTypeId,
                    TaxpayerTypeCode = existData.TaxpayerTypeCode.ToString(),
                    TaxpayerGrading = existData.TaxpayerGradingCode,
                    ReclassCode = resCode?.NewClassCode ?? 0,
                    ReclassStatus = resCode?.IsRuleObtained ?? false,
                    UTIN = existData.His_Utin,

                });

            }

            // A failed save is returned unchanged, before the second pass.
            var proceedIfInvalid = await this.SaveTaxPayerIndividual2(request);
            if (!proceedIfInvalid.Succeeded)
                return proceedIfInvalid;
            proceedIfInvalid.Data.TaxpayerTypeCode = "03";


            // The record just saved carries the request's TIN, email and phone, so this call
            // finds it pending and creates the payer from it.
            return await this.CreateIndividualPayer2(request, cancellationToken);
        }

        /// <summary>
        /// Updates title, surname, other names and mobile line of the agent whose FinalUtin equals
        /// the request's UTIN. A missing agent and a request identical to the stored values both
        /// return "Update Failed", the same message as a failed save.
        /// </summary>
        public async Task<Response<int>> UpdateIndividualPayer(PayerUpdateCommand request, CancellationToken cancellationToken)
        {
            // When several agents share the FinalUtin, the first one the database returns is the
            // one updated.
            var taxAgent = await _context.TaxAgents.Where(x => x.FinalUtin.Equals(request.UTIN)).FirstOrDefaultAsync();


            // Example: a request repeating the stored title, surname and other names with a new
            // phone number passes this test, and all four fields are then overwritten with the
            // request's values, null values included.
            if (taxAgent != null && (taxAgent.Title != request.CourtesyTitle || taxAgent.Surname != request.Surname || taxAgent.Othername != request.OtherName
                || taxAgent.MobileLine != request.PhoneNumber))
            {
                taxAgent.Title = request.CourtesyTitle;
                taxAgent.Surname = request.Surname;
                taxAgent.Othername = request.OtherName;
                taxAgent.MobileLine = request.PhoneNumber;

                _context.TaxAgents.Update(taxAgent);
                int valid = await _context.SaveChangesAsync();

                // SaveChangesAsync returns how many rows it wrote, zero or more, so a completed
                // save takes the success branch; a failing save throws out of this method instead.
                if (valid >= 0)
                {

                    return await Response<int>.SuccessAsync(1);
                }
                else
                {
                    return await Response<int>.FailAsync("Update Failed");
                }
            }

            return await Response<int>.FailAsync("Update Failed");
        }


        /// <summary>
        /// Updates an agent found by TIN and two addresses found by FinalUTIN: the first with a
        /// revenue office and the first with an LGA, which can be one and the same row, in which
        /// case both assignments land on it. SingleOrDefaultAsync throws when two agents share the
        /// TIN. A missing agent or address fails with the TIN in the message.
        /// </summary>
        public async Task<Response<int>> UpdateAgent(AgentUpdateCommand request, CancellationToken cancellationToken)
        {
            var taxAgent = await _context.TaxAgents.Where(x => x.TaxAgentTin == request.TIN).SingleOrDefaultAsync();

            var revenueOfficeAddress = await _context.Addresss.Where(x => x.PayerUtin == request.FinalUTIN && x.RevenueOfficeID != null).FirstOrDefaultAsync();

            var lgaAddress = await _context.Addresss.Where(x => x.PayerUtin == request.FinalUTIN && x.LgaId != null).FirstOrDefaultAsync();

            if (taxAgent == null || revenueOfficeAddress == null || lgaAddress == null)
                return await Response<int>.FailAsync("Agent or its address not found for TIN " + request.TIN);

            // LgaId is written when another field differs but is not part of this test, so a
            // request that changes only the LGA returns "Update Failed" and leaves the LGA as it
            // was.
            if (taxAgent.OrganizationName != request.OrganizationName || taxAgent.LandLine != request.LandLine || taxAgent.Email != request.AgentEmail ||
                taxAgent.Director1 != request.Director1 || taxAgent.Director2 != request.Director2 || revenueOfficeAddress.RevenueOfficeID != request.RevenueOfficeID)
            {
                taxAgent.OrganizationName = request.OrganizationName;
                taxAgent.LandLine = request.LandLine;
                taxAgent.Email = request.AgentEmail;
                taxAgent.Director1 = request.Director1;
                taxAgent.Director2 = request.Director2;
                revenueOfficeAddress.RevenueOfficeID = request.RevenueOfficeID;
                lgaAddress.LgaId = request.LgaId;

                _context.TaxAgents.Update(taxAgent);
                _context.Addresss.Update(revenueOfficeAddress);
                _context.Addresss.Update(lgaAddress);
                int valid = await _context.SaveChangesAsync();

                if (valid >= 0)
                {

                    return await Response<int>.SuccessAsync(1);
                }
                else
                {
                    return await Response<int>.FailAsync("Update Failed");
                }
            }

            return await Response<int>.FailAsync("Update Failed");
        }

        //Http GET QUERY ACTIVATED PAYERS FROM RISS - INTERNAL 
        public async Task<IReadOnlyList<Application.Dtos.TaxAgent.TaxAgentQueryResultDto>> GetAllActivatedPayerFromRiss()
        {


            // Takes agents with status code 5; RevenueOfficeID 7 and CountryCode "NG" are fixed in
            // the projection rather than read, and Name joins title, surname, Midname and other
            // names with single spaces.
            var taxpayers = await _context.TaxAgents.Where(x => x.TaxAgentStatusCode == 5)


                                .Select(x => new Application.Dtos.TaxAgent.TaxAgentQueryResultDto()
                                {

                                    TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                                    OrganizationName = x.OrganizationName,
                                    TaxAgentTIN = x.TaxAgentTin,
                                    RegistrationNumber = x.RegistrationNumber,
                                    RegistrationDate = x.RegistrationDate,
                                    MerchantCode = x.MerchantCode,
                                    LandLine = x.LandLine,
                                    MobileLine = x.MobileLine,
                                    Email = x.Email,
                                    Datecreated = x.Datecreated,
                                    Name = x.Title + " " + x.Surname + " " + x.Midname + " " + x.Othername,
                                    Phone = x.MobileLine,
                                    City = x.City,
                                    RevenueOfficeID = 7,
                                    BusinessOwnshipID = x.BusinessOwnshipId,
                                    BranchName = x.BranchName,
                                    ChannelCode = x.ChannelCode,
                                    BusinessTypeID = x.BusinessTypeId,
                                    IsRegConfirmed = x.IsRegConfirmed,
                                    CountryCode = "NG",
                                    Director1 = x.Director1,
                                    Director2 = x.Director2,
                                    IsAttendentto = x.IsAttendentto,
                                    IsPramary = x.IsPramary,
                                    FinalUTIN = x.FinalUtin,
                                    StaffNumber = x.StaffNumber,
                                    ReclassificationUpdated = x.ReclassificationUpdated,
                                    IsParent = x.IsParent,
                                    ParentTaxAgentTIN = x.ParentTaxAgentTin,
                                    AppName = x.AppName,
                                    FENROTORTin = x.FENROTORTin
                                }).ToListAsync();



            // All business types are loaded once, with class, agency and agency type, into a
            // dictionary keyed by BusinessTypeId, so the loop below needs no query per agent; a
            // type without a class or agency maps to null codes.
            var agencyMappings = await _context.BusinessTypes
                                    .Include(bt => bt.BusinessClass)
                                    .ThenInclude(bc => bc.Agency)
                                    .ThenInclude(a => a.AgencyType)
                                    .ToDictionaryAsync(bt => bt.BusinessTypeId, bt => new
                                    {
                                        AgencyCode = bt.BusinessClass?.Agency?.AgencyCode,
                                        AgencyName = bt.BusinessClass?.Agency?.AgencyName
                                    });

            foreach (var taxpayer in taxpayers)
            {
                // An agent with no BusinessTypeID, or with one absent from the dictionary, keeps
                // the agency fields the projection left unset.
                if (taxpayer.BusinessTypeID.HasValue && agencyMappings.ContainsKey(taxpayer.BusinessTypeID.Value))
                {
                    var agencyInfo = agencyMappings[taxpayer.BusinessTypeID.Value];
                    taxpayer.AgencyCode = agencyInfo.AgencyCode;
                    taxpayer.AgencyName = agencyInfo.AgencyName;
                }
            }

            return taxpayers;
        }


        public async Task<IReadOnlyList<Application.Dtos.TaxAgent.TaxAgentQueryResultDto>> GetAllQueryActivatedPayerFromRiss(string merchantCode)
        {

            // The key is a nullable int so the dictionary can be probed with the agents' nullable
            // BusinessTypeId in the projection below.
            var agencyMappings = await _context.BusinessTypes
                                    .Select(bt => new
                                    {
                                        BusinessTypeId = (int?)bt.BusinessTypeId,
                                        AgencyCode = bt.BusinessClass.Agency.AgencyCode,
                                        AgencyName = bt.BusinessClass.Agency.AgencyName
                                    })
                                    .ToDictionaryAsync(bt => bt.BusinessTypeId);

            // All joins are inner joins, so an agent appears once per matching combination of
            // address, contact person, LGA and the rest, and an agent missing any of them is left
            // out. BusinessTypes is joined twice, as bt and bt2; the registration type key is "3"
            // when RegistrationNumber is exactly "3" and "1" otherwise, so "RC45" joins
            // RegTypeCode "1".
            var query = _context.TaxAgents.AsNoTracking()
       .Join(_context.Addresss, ta => ta.FinalUtin, addr => addr.PayerUtin, (ta, addr) => new { ta, addr })
       .Join(_context.ContactPersons, taAddr => taAddr.ta.TaxAgentTin, cp => cp.TaxAgentTin, (taAddr, cp) => new { taAddr.ta, taAddr.addr, cp })
       .Join(_context.BusinessTypes, taCp => taCp.ta.BusinessTypeId, bt => (int?)bt.BusinessTypeId, (taCp, bt) => new { taCp.ta, taCp.addr, taCp.cp, bt })
       .Join(_context.RegistrationType, taCpBt => taCpBt.ta.RegistrationNumber == "3" ? "3" : "1", rt => rt.RegTypeCode, (taCpBt, rt) => new { taCpBt.ta, taCpBt.addr, taCpBt.cp, taCpBt.bt, rt })
       .Join(_context.Lgas, taCpBtRt => taCpBtRt.addr.LgaId, lga => lga.LgaId, (taCpBtRt, lga) => new { taCpBtRt.ta, taCpBtRt.addr, taCpBtRt.cp, taCpBtRt.bt, taCpBtRt.rt, lga })
       .Join(_context.States, taCpBtRtLga => taCpBtRtLga.addr.StateId, state => state.StateId, (taCpBtRtLga, state) => new { taCpBtRtLga.ta, taCpBtRtLga.addr, taCpBtRtLga.cp, taCpBtRtLga.bt, taCpBtRtLga.rt, taCpBtRtLga.lga, state })
       .Join(_context.Countries, taCpBtRtLgaState => taCpBtRtLgaState.state.CountryId, country => (int?)country.CountryId, (taCpBtRtLgaState, country) => new { taCpBtRtLgaState.ta, taCpBtRtLgaState.addr, taCpBtRtLgaState.cp, taCpBtRtLgaState.bt, taCpBtRtLgaState.rt, taCpBtRtLgaState.lga, taCpBtRtLgaState.state, country })
       .Join(_context.BusinessTypes, taCpBtRtLgaStateCountry => taCpBtRtLgaStateCountry.ta.BusinessTypeId, bt2 => (int?)bt2.BusinessTypeId, (taCpBtRtLgaStateCountry, bt2) => new { taCpBtRtLgaStateCountry.ta, taCpBtRtLgaStateCountry.addr, taCpBtRtLgaStateCountry.cp, taCpBtRtLgaStateCountry.bt, taCpBtRtLgaStateCountry.rt, taCpBtRtLgaStateCountry.lga, taCpBtRtLgaStateCountry.state, taCpBtRtLgaStateCountry.country, bt2 })
       .Join(_context.RevenueOffices, taCpBtRtLgaStateCountryBt => taCpBtRtLgaStateCountryBt.addr.RevenueOfficeID, ro => (int?)ro.RevenueOfficeId, (taCpBtRtLgaStateCountryBt, ro) => new { taCpBtRtLgaStateCountryBt.ta, taCpBtRtLgaStateCountryBt.addr, taCpBtRtLgaStateCountryBt.cp, taCpBtRtLgaStateCountryBt.bt, taCpBtRtLgaStateCountryBt.rt, taCpBtRtLgaStateCountryBt.lga, taCpBtRtLgaStateCountryBt.state, taCpBtRtLgaStateCountryBt.country, taCpBtRtLgaStateCountryBt.bt2, ro })
       .Join(_context.BusinessOwnships, taCpBtRtLgaStateCountryBtRo => taCpBtRtLgaStateCountryBtRo.ta.BusinessOwnshipId, bo => bo.BusinessOwnshipID, (taCpBtRtLgaStateCountryBtRo, bo) => new { taCpBtRtLgaStateCountryBtRo.ta, taCpBtRtLgaStateCountryBtRo.addr, taCpBtRtLgaStateCountryBtRo.cp, taCpBtRtLgaStateCountryBtRo.bt, taCpBtRtLgaStateCountryBtRo.rt, taCpBtRtLgaStateCountryBtRo.lga, taCpBtRtLgaStateCountryBtRo.state, taCpBtRtLgaStateCountryBtRo.country, taCpBtRtLgaStateCountryBtRo.bt2, taCpBtRtLgaStateCountryBtRo.ro, bo })
       .Join(_context.Channel, taCpBtRtLgaStateCountryBtRoBo => taCpBtRtLgaStateCountryBtRoBo.ta.ChannelCode, ch => ch.ChannelCode, (taCpBtRtLgaStateCountryBtRoBo, ch) => new { taCpBtRtLgaStateCountryBtRoBo.ta, taCpBtRtLgaStateCountryBtRoBo.addr, taCpBtRtLgaStateCountryBtRoBo.cp, taCpBtRtLgaStateCountryBtRoBo.bt, taCpBtRtLgaStateCountryBtRoBo.rt, taCpBtRtLgaStateCountryBtRoBo.lga, taCpBtRtLgaStateCountryBtRoBo.state, taCpBtRtLgaStateCountryBtRoBo.country, taCpBtRtLgaStateCountryBtRoBo.bt2, taCpBtRtLgaStateCountryBtRoBo.ro, taCpBtRtLgaStateCountryBtRoBo.bo, ch });

            // Execute the query and then apply LINQ where filter
            var queryResult = await query.ToListAsync(); // Execute query to get all results

            // Apply filtering using LINQ where filter after retrieving results
            var result = queryResult.Where(x => x.ta.MerchantCode == merchantCode)
                                        .Select(x => new TaxAgentQueryResultDto
                                        {
                                            TaxAgentReferenceNumber = x.ta.TaxAgentReferenceNumber,
                                            OrganizationName = x.ta.OrganizationName,
                                            TaxAgentTIN = x.ta.TaxAgentTin,
                                            RegistrationNumber = x.ta.RegistrationNumber,
                                            RegistrationDate = x.ta.RegistrationDate,
                                            MerchantCode = x.ta.MerchantCode,
                                            LandLine = x.ta.LandLine,
                                            MobileLine = x.ta.MobileLine,
                                            Email = x.ta.Email,
                                            Datecreated = x.ta.Datecreated,
                                            Name = x.cp.Name,
                                            Designation = x.cp.Designation,
                                            CPemail = x.cp.Email,
                                            Phone = x.cp.Phone,
                                            AltPhone = x.cp.AltPhone,
                                            Address1 = x.addr.Address1,
                                            Address2 = x.addr.Address2,
                                            City = x.addr.City,
                                            LgaId = x.lga.LgaId,
                                            LgaName = x.lga.LgaName,
                                            StateId = x.lga.StateId,
                                            StateName = x.state.StateName,
                                            StateCode = x.state.StateCode,
                                            CountryName = x.country.CountryName,
                                            Capital = x.country.Capital,
                                            ChannelCode = x.ta.ChannelCode,
                                            ChannelName = x.ch.ChannelName,
                                            BusinessOwnshipID = x.ta.BusinessOwnshipId,
                                            BusinessOwnshipName = x.bo.BusinessOwnshipName,
                                            BusinessTypeID = x.ta.BusinessTypeId,
                                            BusinessTypeName = x.bt.BusinessTypeName,
                                            BusinessClassId = x.bt.BusinessClassId,
                                            BusinessClassName = _context.BusinessTypeClass.Where(c => c.BusinessClassId == x.bt.BusinessClassId).Select(c => c.BusinessClassName).FirstOrDefault(),
                                            BranchName = x.ta.BranchName,
                                            Description = x.rt.Description,
                                            RegTypeCode = x.rt.RegTypeCode,
                                            RevenueOfficeID = x.addr.RevenueOfficeID,
                                            RevenueOfficeName = x.ro.RevenueOfficeName,
                                            AgencyCode = x.ta.BusinessTypeId.HasValue && agencyMappings.ContainsKey(x.ta.BusinessTypeId.Value)
        ? agencyMappings[x.ta.BusinessTypeId.Value]?.AgencyCode
        : null,
                                            AgencyName = x.ta.BusinessTypeId.HasValue && agencyMappings.ContainsKey(x.ta.BusinessTypeId.Value)
        ? agencyMappings[x.ta.BusinessTypeId.Value]?.AgencyName
        : null,
                                            IsRegConfirmed = x.ta.IsRegConfirmed,
                                            CountryCode = x.country.CountryCode,
                                            Director1 = x.ta.Director1,
                                            Director2 = x.ta.Director2,
                                            PostalAddress = x.addr.PostalAddress,
                                            RegType = x.rt.RegType,
                                            IsAttendentto = x.ta.IsAttendentto,
                                            IsPramary = x.ta.IsPramary,
                                            FinalUTIN = x.ta.FinalUtin,
                                            StaffNumber = x.ta.StaffNumber,
                                            ReclassificationUpdated = x.ta.ReclassificationUpdated,
                                            IsParent = x.ta.IsParent,
                                            ParentTaxAgentTIN = x.ta.ParentTaxAgentTin,
                                            AppName = x.ta.AppName,
                                            FENROTORTin = x.ta.FENROTORTin
                                        }).ToList();

            // Agency fields come from the dictionary built at the start and stay null for an agent
            // without a known type, while BusinessClassName runs a separate query through _context
            // for each row that passes the merchant filter.
            return result;
        }
        public async Task<IReadOnlyList<Application.Dtos.TaxPayer.TaxPayerQueryResultDto>> GetAllQueryActivatedCompanyPayerFromRiss(string merchantCode)
        {

            // Inner joins of taxpayers with address, director, country, state, LGA, channel,
            // revenue office, business type and registration type, where a null country, state,
            // LGA, revenue office or business type id joins as 1. Example: an address with no
            // StateId is matched to state 1, and a payer with two directors yields two rows.
            var query = _context.Taxpayers
                .Join(_context.Addresss, tp => tp.PayerUtin, a => a.PayerUtin, (tp, a) => new { tp, a })
                .Join(_context.Director, tpa => tpa.tp.PayerUtin, d => d.PayerUtin, (tpa, d) => new { tpa.tp, tpa.a, d })
                .Join(_context.Countries, tpad => tpad.a.CountryId == null ? 1 : tpad.a.CountryId, c => c.CountryId, (tpad, c) => new { tpad.tp, tpad.a, tpad.d, c })
                .Join(_context.States, tpadc => tpadc.a.StateId == null ? 1 : tpadc.a.StateId, s => s.StateId, (tpadc, s) => new { tpadc.tp, tpadc.a, tpadc.d, tpadc.c, s })
                .Join(_context.Lgas, tpadcs => tpadcs.a.LgaId == null ? 1 : tpadcs.a.LgaId, l => l.LgaId, (tpadcs, l) => new { tpadcs.tp, tpadcs.a, tpadcs.d, tpadcs.c, tpadcs.s, l })
                .Join(_context.Channel, tpadcsl => tpadcsl.tp.ChannelCode, rc => rc.ChannelCode, (tpadcsl, rc) => new { tpadcsl.tp, tpadcsl.a, tpadcsl.d, tpadcsl.c, tpadcsl.s, tpadcsl.l, rc })
                .Join(_context.RevenueOffices, tpadcsl => tpadcsl.a.RevenueOfficeID == null ? 1 : tpadcsl.a.RevenueOfficeID, r => r.RevenueOfficeId, (tpadcsl, r) => new { tpadcsl.tp, tpadcsl.a, tpadcsl.d, tpadcsl.c, tpadcsl.s, tpadcsl.l, tpadcsl.rc, r })
                .Join(_context.BusinessTypes, tpadcsl => tpadcsl.tp.BusinessTypeId == null ? 1 : tpadcsl.tp.BusinessTypeId, b => b.BusinessTypeId, (tpadcsl, b) => new { tpadcsl.tp, tpadcsl.a, tpadcsl.d, tpadcsl.c, tpadcsl.s, tpadcsl.l, tpadcsl.rc, tpadcsl.r, b })
                .Join(_context.RegistrationType, tpadcsl => tpadcsl.tp.RegistrationNumber == "3" ? "3" : "1", rt => rt.RegTypeCode, (tpadcsl, rt) => new { tpadcsl.tp, tpadcsl.a, tpadcsl.d, tpadcsl.c, tpadcsl.s, tpadcsl.l, tpadcsl.rc, tpadcsl.r, tpadcsl.b, rt });

            // Execute the query and then apply LINQ where filter
            var queryResult = await query.ToListAsync(); // Execute query to get all results

            // Apply filtering using LINQ where filter after retrieving results
            var result = queryResult.Where(x => x.tp.MerchantCode == merchantCode)
                                        .Select(x => new TaxPayerQueryResultDto
                                        {
                                            // Taxpayer fields
                                            PayerUtin = x.tp.PayerUtin,
                                            Rin = x.tp.Rin,
                                            Tin = x.tp.Tin,
                                            TaxpayerTypeCode = x.tp.TaxpayertypeCode,
                                            MerchantCode = x.tp.MerchantCode,
                                            LocationAddress = x.tp.LocationAddress,
                                            PayerName = x.tp.PayerName,
                                            LastName = x.tp.LastName,
                                            FirstName = x.tp.FirstName,
                                            OtherName = x.tp.OtherName,
                                            RegistrationNumber = x.tp.RegistrationNumber,
                                            RegistrationDate = x.tp.RegistrationDate,
                                            TaxpayerStatusCode = x.tp.TaxpayerStatusCode,
                                            IsprofilingReview = x.tp.IsprofilingReview,
                                            OldChangeCode = x.tp.OldChangeCode,
                                            NewChangeCode = x.tp.NewChangeCode,
                                            LastChangeDate = x.tp.LastChangeDate,
                                            Isparent = x.tp.Isparent,
                                            IsAttendentTo = x.tp.IsAttendentTo,
                                            IsPrimary = x.tp.IsPrimary,
                                            Department = x.tp.Department,
                                            UserName = x.tp.UserName,
                                            Designation = x.tp.Designation,
                                            Isrequestflow = x.tp.Isrequestflow,
                                            IsPayerGroup = x.tp.IsPayerGroup,
                                            PayerGroupCode = x.tp.PayerGroupCode,
                                            Isrequestflow2 = x.tp.Isrequestflow2,
                                            ChannelCode = x.tp.ChannelCode,
                                            ParentUtin = x.tp.ParentUtin,
                                            ParentRin = x.tp.ParentRin,
                                            ParentTin = x.tp.ParentTin,
                                            DateCreated = x.tp.DateCreated
                                        }).ToList();

            // Only taxpayer columns reach the result, so the extra rows the joins produce stay as
            // identical entries, and payers with no address or director do not appear.
            return result;
        }

        //Http GET REGISTERED COMPANY BULK PAYERS
        public async Task<Response<List<RegResponse<RegistrationPullResponseAgent>>>> CallInternalRegGetOrgPullBulkAgentAccounts(Fetchinfo request)
        {
            // defaultIntValue is used for blank numeric columns below, and regDate for a blank
            // RegistrationDate.
            int defaultIntValue = SessionNullChecker.IntCheckNull(0);
            DateTime? regDate = new DateTime(1900, 1, 1);
            List<RegResponse<RegistrationPullResponseAgent>> regPayersResponses = new List<RegResponse<RegistrationPullResponseAgent>>();

            // The merchant code travels as the Dapper parameter @merchantcode; string.Format only
            // joins fixed text.
            string rlStoredprocedure = string.Format("EXEC {0}", "sp_picktaxagentsaccounts @merchantcode");
            // Dapper maps each row onto RegistrationPullResponseAgent, and each one is then copied
            // field by field into a new instance below.
            var taxAgentAccounts = await _dapper.GetAllAsync<RegistrationPullResponseAgent>(rlStoredprocedure, new { merchantcode = request.MerchantCode });


            // A null result and an empty list both end in a success carrying an empty list, so
            // callers see no difference between them.
            if (taxAgentAccounts != null)
            {
                foreach (var item in taxAgentAccounts)
                {
                    // Each column is read back through SessionNullChecker.ObjectToString, and
                    // blank ids and a blank registration date fall back to the defaults above;
                    // Datecreated has no such fallback and goes straight through
                    // Convert.ToDateTime. CPEmail is filled from the Email column.
                    var singleRecord = new RegistrationPullResponseAgent()
                    {
                        TaxAgentReferenceNumber = SessionNullChecker.ObjectToString(item.TaxAgentReferenceNumber),
                        FenrotorTin = SessionNullChecker.ObjectToString(item.FenrotorTin),
                        OrganizationName = SessionNullChecker.ObjectToString(item.OrganizationName),
                        TaxAgentTIN = SessionNullChecker.ObjectToString(item.TaxAgentTIN),
                        RegistrationNumber = SessionNullChecker.ObjectToString(item.RegistrationNumber),
                        RegistrationDate = !string.IsNullOrWhiteSpace(SessionNullChecker.ObjectToString(item.RegistrationDate)) ? Convert.ToDateTime(SessionNullChecker.ObjectToString(item.RegistrationDate)) : regDate,
                        MerchantCode = SessionNullChecker.ObjectToString(item.MerchantCode),
                        LandLine = SessionNullChecker.ObjectToString(item.LandLine),
                        MobileLine = SessionNullChecker.ObjectToString(item.MobileLine),
                        Email = SessionNullChecker.ObjectToString(item.Email),
                        Datecreated = Convert.ToDateTime(SessionNullChecker.ObjectToString(item.Datecreated)),
                        BusinessOwnshipID = !string.IsNullOrWhiteSpace(SessionNullChecker.ObjectToString(item.BusinessOwnshipID)) ? Convert.ToInt32(SessionNullChecker.ObjectToString(item.BusinessOwnshipID)) : defaultIntValue,
                        BusinessOwnshipName = SessionNullChecker.ObjectToString(item.BusinessOwnshipName),
                        BusinessTypeName = SessionNullChecker.ObjectToString(item.BusinessTypeName),
                        BusinessTypeID = !string.IsNullOrWhiteSpace(SessionNullChecker.ObjectToString(item.BusinessTypeID)) ? Convert.ToInt32(SessionNullChecker.ObjectToString(item.BusinessTypeID)) : defaultIntValue,
                        BusinessClassId = SessionNullChecker.ObjectToString(item.BusinessClassId),
                        BusinessClassName = SessionNullChecker.ObjectToString(item.BusinessClassName),
                        Name = SessionNullChecker.ObjectToString(item.Name),
                        Designation = SessionNullChecker.ObjectToString(item.Designation),
                        CPEmail = SessionNullChecker.ObjectToString(item.Email),
                        Phone = SessionNullChecker.ObjectToString(item.Phone),
                        AltPhone = SessionNullChecker.ObjectToString(item.AltPhone),
                        Address1 = SessionNullChecker.ObjectToString(item.Address1),
                        Address2 = SessionNullChecker.ObjectToString(item.Address2),
                        City = SessionNullChecker.ObjectToString(item.City),
                        LgaID = !string.IsNullOrWhiteSpace(SessionNullChecker.ObjectToString(item.LgaID)) ? Convert.ToInt32(SessionNullChecker.ObjectToString(item.LgaID)) : defaultIntValue,
                        LgaName = SessionNullChecker.ObjectToString(item.LgaName),
                        StateName = SessionNullChecker.ObjectToString(item.StateName),
                        StateCode = SessionNullChecker.ObjectToString(item.StateCode),
                        CountryName = SessionNullChecker.ObjectToString(item.CountryName),
                        Capital = SessionNullChecker.ObjectToString(item.Capital),
                        CountryCode = SessionNullChecker.ObjectToString(item.CountryCode),
                        ChannelCode = SessionNullChecker.ObjectToString(item.ChannelCode),
                        ChannelName = SessionNullChecker.ObjectToString(item.ChannelName),
                        BranchName = SessionNullChecker.ObjectToString(item.BranchName),
                        RevenueOfficeID = !string.IsNullOrWhiteSpace(SessionNullChecker.ObjectToString(item.RevenueOfficeID)) ? Convert.ToInt32(SessionNullChecker.ObjectToString(item.RevenueOfficeID)) : defaultIntValue,
                        RevenueOfficeName = SessionNullChecker.ObjectToString(item.RevenueOfficeName)
                    };


                    // singleRecord was just constructed and cannot be null, so every entry gets
                    // status "00" and "Record Found"; UTIN and MerchantCode repeat the request's.
                    regPayersResponses.Add(new RegResponse<RegistrationPullResponseAgent>()
                    {
                        UTIN = request.UTIN,
                        MerchantCode = request.MerchantCode,
                        StatusCode = singleRecord != null ? "00" : "-1",
                        StatusMessage = singleRecord != null ? "Record Found" : "Record Not Found",
                        ResponseObject = singleRecord
                    });
                }

                return await Response<List<RegResponse<RegistrationPullResponseAgent>>>.SuccessAsync(regPayersResponses);
            }

            return await Response<List<RegResponse<RegistrationPullResponseAgent>>>.SuccessAsync(regPayersResponses);
        }

        //Http GET REGISTERED TAXPAYERS
        public async Task<Response<List<RegResponse<RegistrationPullResponsePayes>>>> InternalRegApiGetMerchantActivePayersForTodayAsync(Datesregapi request)
        {
            int defaultIntValue = SessionNullChecker.IntCheckNull(0);
            DateTime? regDate = new DateTime(1900, 1, 1);
            List<RegResponse<RegistrationPullResponsePayes>> regPayersResponses = new List<RegResponse<RegistrationPullResponsePayes>>();

            // Formatting as date-only text drops the time, so the lower bound is the start of
            // Yesterday's day and the exclusive upper bound the start of the day after Tomorrow; a
            // Tomorrow falling on day D includes all of day D.
            string yesterday = Convert.ToDateTime(request.Yesterday).ToString("MM/dd/yyyy");
            string tomorrow = Convert.ToDateTime(request.Tomorrow).AddDays(1).ToString("MM/dd/yyyy");

            // Rows are chosen by CreatedOn alone, and the request's MerchantCode is only copied
            // into each wrapper. TaxProfileReferenceNo joins UTIN and taxpayer number with "&", so
            // UTIN "U1" and number "T9" give "U1&T9".
            var registrations = await _context.TaxpayerTemp
                                        .Where(x => x.CreatedOn >= Convert.ToDateTime(yesterday)
                                                    && x.CreatedOn < Convert.ToDateTime(tomorrow))
                                        .Select(x => new RegistrationPullResponsePayes()
                                        {
                                            TaxProfileReferenceNo = x.His_Utin + "&" + x.TaxpayerNo,
                                            UTIN = x.His_Utin,
                                            TaxpayerTIN = x.TaxpayerNo,
                                            LocationAddress = x.Address1,
                                            DateCreated = x.CreatedOn,
                                            PayerName = x.TaxpayerName,
                                            TaxPayerTypeCode = x.TaxpayerTypeCode,
                                            PaymentGroup = x.PayerGroupCode,
                                            TaxActivityCode = x.BusinessTypeId

                                        }).ToListAsync();


            // ToListAsync returns a list, so an empty window is the failure case; inside the loop
            // registrations is not null, so each wrapper gets status "00".
            if (registrations != null && registrations.Count > 0)
            {
                foreach(var single in registrations)
                {
                    regPayersResponses.Add(new RegResponse<RegistrationPullResponsePayes>()
                    {
                        UTIN = request.UTIN,
                        MerchantCode = request.MerchantCode,
                        StatusCode = registrations != null ? "00" : "01",
                        StatusMessage = registrations != null ? "Record Found" : "Record Not Found",
                        ResponseObject = single
                    });
                }
                

                return await Response<List<RegResponse<RegistrationPullResponsePayes>>>.SuccessAsync(regPayersResponses);

            }

            return await Response<List<RegResponse<RegistrationPullResponsePayes>>>.FailAsync("No Data Sent from GFS for classification");

        }

        /// <summary>
        /// Returns agents created from yesterday inclusive to tomorrow exclusive; unlike the payer
        /// pull above, both strings are parsed as given, with no extra day and any time kept.
        /// RevenueOfficeID 7 is fixed and Name joins title, surname, Midname and other names with
        /// spaces.
        /// </summary>
        public async Task<List<Application.Models.TaxAgentDetails>> GetMerchantActiveAgentsForTodayAsync(string yesterday, string tomorrow)
        {

            var regPayersForToday = await _context.TaxAgents.Where(x => x.Datecreated >= Convert.ToDateTime(yesterday)
                                                    && x.Datecreated < Convert.ToDateTime(tomorrow))
                                                    .Select(x => new TaxAgentDetails
                                                    {
                                                        TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                                                        OrganizationName = x.OrganizationName,
                                                        TaxAgentTIN = x.TaxAgentTin,
                                                        RegistrationNumber = x.RegistrationNumber,
                                                        RegistrationDate = x.RegistrationDate,
                                                        MerchantCode = x.MerchantCode,
                                                        LandLine = x.LandLine,
                                                        MobileLine = x.MobileLine,
                                                        Email = x.Email,
                                                        Datecreated = x.Datecreated,
                                                        Name = x.Title + " " + x.Surname + " " + x.Midname + " " + x.Othername,
                                                        Phone = x.MobileLine,
                                                        City = x.City,
                                                        RevenueOfficeID = 7,
                                                        BusinessOwnshipID = x.BusinessOwnshipId,
                                                        BranchName = x.BranchName,
                                                        ChannelCode = x.ChannelCode
                                                    }).ToListAsync();

            return regPayersForToday;
        }

        /// <summary>
        /// Same window rule as the agent query above, applied to Taxpayers.DateCreated;
        /// Convert.ToDateTime throws on text it cannot read as a date, and that exception leaves
        /// the method.
        /// </summary>
        public async Task<List<Application.Models.TaxPayerDetails>> GetMerchantActiveTaxPayersForTodayAsync(string yesterday, string tomorrow)
        {

            var regPayersForToday = await _context.Taxpayers.Where(x => x.DateCreated >= Convert.ToDateTime(yesterday)
                                                    && x.DateCreated < Convert.ToDateTime(tomorrow))
                                                    .Select(x => new TaxPayerDetails
                                                    {
                                                        PayerUtin = x.PayerUtin,
                                                        Rin = x.Rin,
                                                        Tin = x.Tin,
                                                        TaxpayerTypeCode = x.TaxpayertypeCode,
                                                        MerchantCode = x.MerchantCode,
                                                        LocationAddress = x.LocationAddress,
                                                        PayerName = x.PayerName,
                                                        LastName = x.LastName,
                                                        FirstName = x.FirstName,
                                                        OtherName = x.OtherName,
                                                        RegistrationNumber = x.RegistrationNumber,
                                                        RegistrationDate = x.RegistrationDate,
                                                        DateCreated = x.DateCreated,
                                                        TaxpayerStatusCode = x.TaxpayerStatusCode,
                                                        IsprofilingReview = x.IsprofilingReview,
                                                        OldChangeCode = x.OldChangeCode,
                                                        NewChangeCode = x.NewChangeCode,
                                                        LastChangeDate = x.LastChangeDate,
                                                        Isparent = x.Isparent,
                                                        IsAttendentTo = x.IsAttendentTo,
                                                        IsPrimary = x.IsPrimary,
                                                        Department = x.Department,
                                                        UserName = x.UserName,
                                                        Designation = x.Designation,
                                                        Isrequestflow = x.Isrequestflow,
                                                        IsPayerGroup = x.IsPayerGroup,
                                                        PayerGroupCode = x.PayerGroupCode,
                                                        Isrequestflow2 = x.Isrequestflow2,
                                                        ChannelCode = x.ChannelCode,
                                                        ParentUtin = x.ParentUtin,
                                                        ParentRin = x.ParentRin,
                                                        ParentTin = x.ParentTin
                                                    }).ToListAsync();

            return regPayersForToday;
        }
    }


}
