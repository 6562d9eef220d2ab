/*
 * Looks up payer records for one value across three registers: individual taxpayers, organisations
 * held in the TaxAgent table, and ad-hoc registrations. The value is either a digit identifier or
 * phone number, or an email address. Each method sends one three-statement SQL batch through
 * Dapper's QueryMultipleAsync and reads the three result sets, in statement order, into
 * PayerInfoDto rows. It returns the first non-empty set, in the order individual, organisation,
 * ad-hoc, or else an empty list. The methods share only the injected _dapper helper and the
 * _appSettings connection string and keep no state between calls, so they can be called in any
 * order.
 */
using Application.Dtos;
using Application.Interfaces;
using Dapper;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Configuration;
using Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Domain.Entities.Assessment;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using System.Transactions;
using DevExtreme.AspNet.Data;

namespace Infrastructure.Persistence.Repositories;
public partial class EntityManagerAsync : IEntityManager
{
   /// <summary>
   /// Matches the value exactly against the individual's PayerUtin or PhoneNo1, the organisation's
   /// TaxAgentTIN or MobileLine, and the ad-hoc STIN or PhoneNumber. The first two statements use
   /// LEFT JOINs, so a taxpayer or organisation with no contact, address, LGA or revenue office row
   /// is still returned, with those columns NULL or empty. A payer with several matching telephone,
   /// contact or contact person rows comes back once per combination of joined rows.
   /// </summary>
   public async Task<List<PayerInfoDto>> ReturnPayerDetailsByDigitsOnlyBeforeAsync(string payerIdentity, CancellationToken cancellationToken)
    {
        // Each name and address part is wrapped in COALESCE before being joined with single
        // spaces. A missing part then becomes an empty string instead of turning the whole value
        // NULL, but its separator stays. For example, CourtesyTitle NULL, Surname 'X', FirstName
        // 'Y' and OtherName NULL give PayerName " X Y ", and Address1 'A' with Address2 NULL gives
        // "A ". The ad-hoc statement joins LGA with an INNER JOIN, so an ad-hoc row whose LgaId
        // has no LGA entry is not returned. The literal PayerType values Ind, org and Adhoc show
        // which statement produced a row.
        var sql = "SELECT COALESCE (CourtesyTitle, '') as CourtesyTitle, COALESCE (Surname, '') as Surname, COALESCE (FirstName, '') as FirstName, COALESCE (OtherName, '') as OtherName, " +
                    "COALESCE (CourtesyTitle, '') + ' ' + COALESCE (Surname, '') + ' ' + COALESCE (FirstName, '') + ' ' + COALESCE (OtherName, '') AS PayerName, " +
                    "PayerUtin AS UTIN, COALESCE (Address1, '') + ' ' + COALESCE (Address2, '') AS Address, Email, FENROTORTin, PhoneNo1 AS TelephoneNumber, Taxpayer.MerchantCode, " +
                    "LGA.StateId, Address.TownID, Address.LgaId, LgaName, " +
                    "'Ind' PayerType, 'False' AS IsPramary, 'False' AS IsParent, StaffNumber, NULL AS CACNumber, RegTypeCode, " +
                    "Address.RevenueOfficeID, RevenueOfficeName, DateCreated, TaxAgentReferenceNumber, FENROTORTin, NULL AS BusinessTypeId, NULL AS BusinessOwnshipID " +
                    "FROM Registration.Taxpayer " +
                    "LEFT JOIN Registration.Individualcontact ON Individualcontact.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber " +
                    "LEFT JOIN Registration.Address ON Address.AddressID = Individualcontact.AddressID " +
                    "LEFT JOIN Setting.Telephone ON Telephone.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber " +
                    "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId " +
                    "LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID " +
                    "where PayerUtin = @payerIdentity OR PhoneNo1 = @payerIdentity;" +

                    "SELECT OrganizationName AS PayerName, TaxAgent.Email, TaxAgent.IsPramary, TaxAgent.IsParent, TaxAgent.BusinessTypeID AS BusinessTypeId, TaxAgent.BusinessOwnshipID AS BusinessOwnshipId, ContactPerson.Name AS ContactName, ContactPerson.Email AS ContactPersonEmail, TaxAgentTIN AS UTIN, " +
                    "COALESCE (Address1, '') + ' ' + COALESCE (Address2, '') AS Address, MobileLine AS TelephoneNumber, TaxAgent.MerchantCode, LGA.StateId, Address.TownID, Address.LgaId, LgaName, " +
                    "'org' PayerType, StaffNumber, RegistrationNumber AS CACNumber, RegTypeCode, Address.RevenueOfficeID, RevenueOfficeName, DateCreated, Organizatiocontact.TaxAgentReferenceNumber, FENROTORTin " +
                    "FROM Registration.TaxAgent " +
                    "LEFT JOIN Registration.Organizatiocontact ON Organizatiocontact.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber " +
                    "LEFT JOIN Registration.ContactPerson ON ContactPerson.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber " +
                    "LEFT JOIN Registration.Address ON Address.AddressID = Organizatiocontact.AddressID " +
                    "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId " +
                    "LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID " +
                    "where TaxAgentTIN = @payerIdentity OR MobileLine = @payerIdentity;" +

                    "SELECT PayerName, STIN AS UTIN, Address, ContactName, RegistrationNumber AS CACNumber, 'False' AS IsPramary, 'False' AS IsParent, Email, JTBTIN AS FENROTORTin, PhoneNumber AS TelephoneNumber, MerchantCode, " +
                    "AdhocReg.StateId, NULL AS TownID, AdhocReg.LgaId, LgaName, BusinessTypeId, BusinessOwnshipID AS BusinessOwnshipId, 'Adhoc' PayerType, 0, NULL, 'AD' AS RegTypeCode, NULL AS RevenueOfficeID, NULL AS RevenueOfficeName, NULL AS DateCreated, NULL AS TaxAgentReferenceNumber, NULL AS FENROTORTin " +
                    "FROM Registration.AdhocReg " +
                    "INNER JOIN Setting.LGA ON LGA.LgaId = AdhocReg.LgaId where STIN = @payerIdentity OR PhoneNumber = @payerIdentity;";

        // Returned only when all three sets are empty, so callers get an empty list rather than
        // null for an unknown value.
        var result = new List<PayerInfoDto>();

        // Declared with using, so the connection is disposed when the method returns, after the
        // reader below has been disposed.
        using var connection = _dapper.GetDbconnection(_appSettings.DefaultConnection);

        // All three statements go to the server in one batch and run in full, whichever set is
        // used later. The parameter object is the only argument, so it has to supply
        // @payerIdentity for every statement.
        using (var multi = await connection.QueryMultipleAsync(sql, new PayerIdentityParameter<string>(payerIdentity)).ConfigureAwait(false))
        {
            // The reads must keep the same order as the SELECT statements. The reader moves
            // through result sets one at a time, so reading the organisation set first would fill
            // it with individual rows. Columns map to PayerInfoDto by name, not by position.
            var individualPayer = await multi.ReadAsync<PayerInfoDto>();
            var agentpayer = await multi.ReadAsync<PayerInfoDto>();
            var adhocpayer = await multi.ReadAsync<PayerInfoDto>();

            // Precedence is fixed: any individual match wins, and organisation or ad-hoc rows for
            // the same value are dropped. For example, if a phone number is both an individual's
            // PhoneNo1 and an organisation's MobileLine, only the individual rows are returned.
            if (individualPayer.Any())
            {
                // ToList copies the buffered rows into the List<PayerInfoDto> that the signature
                // requires.
                return individualPayer.ToList();
            }
            else if (agentpayer.Any())
            {
                // Organisation rows carry IsPramary and IsParent from TaxAgent, while the
                // individual and ad-hoc statements return the text 'False' for both.
                return agentpayer.ToList();
            }
            else if (adhocpayer.Any())
            {
                // Ad-hoc rows are reached only when neither of the other statements matched. Their
                // TownID, RevenueOfficeID, RevenueOfficeName, DateCreated and
                // TaxAgentReferenceNumber are always NULL, and RegTypeCode is always 'AD'.
                return adhocpayer.ToList();
            }
            else
            {
                return result;
            }

        }
    }

    public async Task<List<PayerInfoDto>> ReturnPayerDetailsByDigitsOnlyAsync(string payerIdentity, CancellationToken cancellationToken)
    {
        // This returns the same three result sets as ReturnPayerDetailsByDigitsOnlyBeforeAsync,
        // with two differences. Every SELECT also matches on FENROTORTin, and individual rows also
        // carry DateofBirth. A value that is one payer's FENROTORTin and another payer's UTIN or phone
        // returns both. The JOIN, spacing and LGA rules noted for that method apply here
        // unchanged.
        var sql = @"
                SELECT 
                    COALESCE(CourtesyTitle, '') AS CourtesyTitle, 
                    COALESCE(Surname, '') AS Surname, 
                    COALESCE(FirstName, '') AS FirstName, 
                    COALESCE(OtherName, '') AS OtherName, 
                    COALESCE(CourtesyTitle, '') + ' ' + COALESCE(Surname, '') + ' ' + COALESCE(FirstName, '') + ' ' + COALESCE(OtherName, '') AS PayerName, 
                    PayerUtin AS UTIN, 
                    COALESCE(Address1, '') + ' ' + COALESCE(Address2, '') AS Address, 
                    Email, 
                    FENROTORTin,
                    DateofBirth,
                    PhoneNo1 AS TelephoneNumber, 
                    Taxpayer.MerchantCode, 
                    LGA.StateId, 
                    Address.TownID, 
                    Address.LgaId, 
                    LgaName, 
                    'Ind' AS PayerType, 
                    'False' AS IsPramary, 
                    'False' AS IsParent, 
                    StaffNumber, 
                    NULL AS CACNumber, 
                    RegTypeCode, 
                    Address.RevenueOfficeID, 
                    RevenueOfficeName, 
                    DateCreated, 
                    TaxAgentReferenceNumber, 
                    FENROTORTin, 
                    NULL AS BusinessTypeId, 
                    NULL AS BusinessOwnshipID 
                FROM 
                    Registration.Taxpayer 
                LEFT JOIN 
                    Registration.Individualcontact ON Individualcontact.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber 
                LEFT JOIN 
                    Registration.Address ON Address.AddressID = Individualcontact.AddressID 
                LEFT JOIN 
                    Setting.Telephone ON Telephone.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber 
                LEFT OUTER JOIN 
                    Setting.LGA ON LGA.LgaId = Address.LgaId 
                LEFT OUTER JOIN 
                    Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID 
                WHERE 
                    PayerUtin = @payerIdentity OR PhoneNo1 = @payerIdentity OR FENROTORTin = @payerIdentity;

                SELECT 
                    OrganizationName AS PayerName, 
                    TaxAgent.Email, 
                    TaxAgent.IsPramary, 
                    TaxAgent.IsParent, 
                    TaxAgent.BusinessTypeID AS BusinessTypeId, 
                    TaxAgent.BusinessOwnshipID AS BusinessOwnshipId, 
                    ContactPerson.Name AS ContactName, 
                    ContactPerson.Email AS ContactPersonEmail, 
                    TaxAgentTIN AS UTIN, 
                    COALESCE(Address1, '') + ' ' + COALESCE(Address2, '') AS Address, 
                    MobileLine AS TelephoneNumber, 
                    TaxAgent.MerchantCode, 
                    LGA.StateId, 
                    Address.TownID, 
                    Address.LgaId, 
                    LgaName, 
                    'org' AS PayerType, 
                    StaffNumber, 
                    RegistrationNumber AS CACNumber, 
                    RegTypeCode, 
                    Address.RevenueOfficeID, 
                    RevenueOfficeName, 
                    DateCreated, 
                    Organizatiocontact.TaxAgentReferenceNumber, 
                    FENROTORTin 
                FROM 
                    Registration.TaxAgent 
                LEFT JOIN 
                    Registration.Organizatiocontact ON Organizatiocontact.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber 
                LEFT JOIN 
                    Registration.ContactPerson ON ContactPerson.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber 
                LEFT JOIN 
                    Registration.Address ON Address.AddressID = Organizatiocontact.AddressID 
                LEFT OUTER JOIN 
                    Setting.LGA ON LGA.LgaId = Address.LgaId 
                LEFT OUTER JOIN 
                    Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID 
                WHERE 
                    TaxAgentTIN = @payerIdentity OR MobileLine = @payerIdentity OR FENROTORTin = @payerIdentity;

                SELECT 
                    PayerName, 
                    STIN AS UTIN, 
                    Address, 
                    ContactName, 
                    RegistrationNumber AS CACNumber, 
                    'False' AS IsPramary, 
                    'False' AS IsParent, 
                    Email, 
                    JTBTIN AS FENROTORTin, 
                    PhoneNumber AS TelephoneNumber, 
                    MerchantCode, 
                    AdhocReg.StateId, 
                    NULL AS TownID, 
                    AdhocReg.LgaId, 
                    LgaName, 
                    BusinessTypeId, 
                    BusinessOwnshipID AS BusinessOwnshipId, 
                    'Adhoc' AS PayerType, 
                    0, 
                    NULL, 
                    'AD' AS RegTypeCode, 
                    NULL AS RevenueOfficeID, 
                    NULL AS RevenueOfficeName, 
                    NULL AS DateCreated, 
                    NULL AS TaxAgentReferenceNumber, 
                    NULL AS FENROTORTin 
                FROM 
                    Registration.AdhocReg 
                INNER JOIN 
                    Setting.LGA ON LGA.LgaId = AdhocReg.LgaId 
                WHERE 
                    STIN = @payerIdentity OR PhoneNumber = @payerIdentity OR FENROTORTin = @payerIdentity;";

        var result = new List<PayerInfoDto>();

        using var connection = _dapper.GetDbconnection(_appSettings.DefaultConnection);

        // Same single-batch call as the older method. The parameter object now also feeds a third
        // comparison, against FENROTORTin, in every statement.
        using (var multi = await connection.QueryMultipleAsync(sql, new PayerIdentityParameter<string>(payerIdentity)).ConfigureAwait(false))
        {
            // DateofBirth appears only in the individual statement, so organisation and ad-hoc
            // rows leave that property unset. The reads keep statement order, as in the older
            // method.
            var individualPayer = await multi.ReadAsync<PayerInfoDto>();
            var agentpayer = await multi.ReadAsync<PayerInfoDto>();
            var adhocpayer = await multi.ReadAsync<PayerInfoDto>();

            // Same precedence as the older lookup. A FENROTORTin match on an individual hides any
            // organisation or ad-hoc match for the same value.
            if (individualPayer.Any())
            {
                return individualPayer.ToList();
            }
            else if (agentpayer.Any())
            {
                // Reached only when no individual's PayerUtin, PhoneNo1 or FENROTORTin equals the
                // value.
                return agentpayer.ToList();
            }
            else if (adhocpayer.Any())
            {
                return adhocpayer.ToList();
            }
            else
            {
                // An empty list, not null, when the value matched no UTIN, TIN, STIN, phone number
                // or FENROTORTin.
                return result;
            }

        }
   }
   /// <summary>
   /// Looks up by email with the same three-statement, first-non-empty pattern as the digit
   /// lookups. Matching is plain equality with no trimming or wildcard, so an address with
   /// surrounding spaces finds nothing. The organisation statement compares TaxAgent.Email only, so
   /// a value that is only a contact person's email returns no organisation rows.
   /// ContactPersonEmail is still filled for organisation rows that do match.
   /// </summary>
   public async Task<List<PayerInfoDto>> ReturnPayerDetailsByEmailOnlyBeforeAsync(string payerIdentity, CancellationToken cancellationToken)
    {
        // The individual column list puts BusinessTypeId and BusinessOwnshipID earlier than the
        // digit lookup does. Dapper maps by column name, so this ordering does not change the
        // resulting DTOs. The COALESCE spacing, LEFT JOIN row multiplication and ad-hoc INNER JOIN
        // on LGA behave as in ReturnPayerDetailsByDigitsOnlyBeforeAsync.
        var sql = "SELECT COALESCE (CourtesyTitle, '') as CourtesyTitle, COALESCE (Surname, '') as Surname, COALESCE (FirstName, '') as FirstName, COALESCE (OtherName, '') as OtherName, " +
                    "COALESCE (CourtesyTitle, '') + ' ' + COALESCE (Surname, '') + ' ' + COALESCE (FirstName, '') + ' ' + COALESCE (OtherName, '') AS PayerName, " +
                    "PayerUtin AS UTIN, COALESCE (Address1, '') + ' ' + COALESCE (Address2, '') AS Address, Email, FENROTORTin, PhoneNo1 AS TelephoneNumber, Taxpayer.MerchantCode, " +
                    "LGA.StateId, Address.TownID, NULL AS BusinessTypeId, NULL AS BusinessOwnshipID, Address.LgaId, LgaName, " +
                    "'Ind' PayerType, 'False' AS IsPramary, 'False' AS IsParent, StaffNumber, NULL AS CACNumber, RegTypeCode, " +
                    "Address.RevenueOfficeID, RevenueOfficeName, DateCreated, TaxAgentReferenceNumber, FENROTORTin FROM Registration.Taxpayer " +
                    "LEFT JOIN Registration.Individualcontact ON Individualcontact.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber " +
                    "LEFT JOIN Registration.Address ON Address.AddressID = Individualcontact.AddressID " +
                    "LEFT JOIN Setting.Telephone ON Telephone.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber " +
                    "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId " +
                    "LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID " +
                    "where Email = @payerIdentity;" +

                    "SELECT OrganizationName AS PayerName, TaxAgent.Email, TaxAgent.IsPramary, TaxAgent.IsParent, TaxAgent.BusinessTypeID AS BusinessTypeId, TaxAgent.BusinessOwnshipID AS BusinessOwnshipId, ContactPerson.Name AS ContactName, ContactPerson.Email AS ContactPersonEmail, TaxAgentTIN AS UTIN, " +
                    "COALESCE (Address1, '') + ' ' + COALESCE (Address2, '') AS Address, MobileLine AS TelephoneNumber, TaxAgent.MerchantCode, " +
                    "LGA.StateId, Address.TownID, Address.LgaId, LgaName, 'org' PayerType, StaffNumber, RegistrationNumber AS CACNumber, RegTypeCode, " +
                    "Address.RevenueOfficeID, RevenueOfficeName, DateCreated, Organizatiocontact.TaxAgentReferenceNumber, FENROTORTin FROM Registration.TaxAgent LEFT JOIN Registration.Organizatiocontact ON Organizatiocontact.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber " +
                    "LEFT JOIN Registration.ContactPerson ON ContactPerson.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber LEFT JOIN Registration.Address ON Address.AddressID = Organizatiocontact.AddressID " +
                    "LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID " +
                    "where TaxAgent.Email = @payerIdentity;" +

                    "SELECT PayerName, STIN AS UTIN, Address, ContactName, RegistrationNumber AS CACNumber, 'False' AS IsPramary, 'False' AS IsParent, Email, JTBTIN AS FENROTORTin, PhoneNumber AS TelephoneNumber, MerchantCode, " +
                    "AdhocReg.StateId, NULL AS TownID, AdhocReg.LgaId, LgaName, BusinessTypeId, BusinessOwnshipID AS BusinessOwnshipId, 'Adhoc' PayerType, 0, NULL, 'AD' AS RegTypeCode, NULL AS RevenueOfficeID, NULL AS RevenueOfficeName, NULL AS DateCreated, NULL AS TaxAgentReferenceNumber, NULL AS FENROTORTin " +
                    "FROM Registration.AdhocReg " +
                    "INNER JOIN Setting.LGA ON LGA.LgaId = AdhocReg.LgaId where Email = @payerIdentity;";

        // Fallback result, returned only when no register holds the email.
        var result = new List<PayerInfoDto>();

        // Disposed at method exit, after the reader below.
        using var connection = _dapper.GetDbconnection(_appSettings.DefaultConnection);

        // One round trip for all three statements; the parameter object feeds @payerIdentity to
        // each email comparison.
        using (var multi = await connection.QueryMultipleAsync(sql, new PayerIdentityParameter<string>(payerIdentity)).ConfigureAwait(false))
        {
            // Read order follows statement order: individual, then organisation, then ad-hoc.
            var individualPayer = await multi.ReadAsync<PayerInfoDto>();
            var agentpayer = await multi.ReadAsync<PayerInfoDto>();
            var adhocpayer = await multi.ReadAsync<PayerInfoDto>();

            // If one address is registered both to an individual and to an organisation, only the
            // individual rows come back.
            if (individualPayer.Any())
            {
                return individualPayer.ToList();
            }
            else if (agentpayer.Any())
            {
                return agentpayer.ToList();
            }
            else if (adhocpayer.Any())
            {
                return adhocpayer.ToList();
            }
            else
            {
                // An empty, non-null list when no register holds the email.
                return result;
            }
        }
    }

    /// <summary>
    /// Uses the same WHERE clauses as the older email lookup, with two column changes in the
    /// individual statement: it adds DateofBirth and lists FENROTORTin once. The organisation and
    /// ad-hoc statements are the same as in ReturnPayerDetailsByEmailOnlyBeforeAsync, so
    /// DateofBirth is set only on individual rows.
    /// </summary>
    public async Task<List<PayerInfoDto>> ReturnPayerDetailsByEmailOnlyAsync(string payerIdentity, CancellationToken cancellationToken)
    {
        var sql = @"
                SELECT 
                    COALESCE(CourtesyTitle, '') AS CourtesyTitle,
                    COALESCE(Surname, '') AS Surname,
                    COALESCE(FirstName, '') AS FirstName,
                    COALESCE(OtherName, '') AS OtherName,
                    COALESCE(CourtesyTitle, '') + ' ' + COALESCE(Surname, '') + ' ' + COALESCE(FirstName, '') + ' ' + COALESCE(OtherName, '') AS PayerName,
                    PayerUtin AS UTIN,
                    COALESCE(Address1, '') + ' ' + COALESCE(Address2, '') AS Address,
                    Email,
                    FENROTORTin,
                    PhoneNo1 AS TelephoneNumber,
                    Taxpayer.MerchantCode,
                    LGA.StateId,
                    Address.TownID,
                    DateofBirth,
                    NULL AS BusinessTypeId,
                    NULL AS BusinessOwnshipID,
                    Address.LgaId,
                    LgaName,
                    'Ind' AS PayerType,
                    'False' AS IsPramary,
                    'False' AS IsParent,
                    StaffNumber,
                    NULL AS CACNumber,
                    RegTypeCode,
                    Address.RevenueOfficeID,
                    RevenueOfficeName,
                    DateCreated,
                    TaxAgentReferenceNumber
                FROM Registration.Taxpayer
                LEFT JOIN Registration.Individualcontact ON Individualcontact.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber
                LEFT JOIN Registration.Address ON Address.AddressID = Individualcontact.AddressID
                LEFT JOIN Setting.Telephone ON Telephone.TaxPayerReferenceNumber = Taxpayer.TaxPayerReferenceNumber
                LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId
                LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID
                WHERE Email = @payerIdentity;

                SELECT 
                    OrganizationName AS PayerName,
                    TaxAgent.Email,
                    TaxAgent.IsPramary,
                    TaxAgent.IsParent,
                    TaxAgent.BusinessTypeID AS BusinessTypeId,
                    TaxAgent.BusinessOwnshipID AS BusinessOwnshipId,
                    ContactPerson.Name AS ContactName,
                    ContactPerson.Email AS ContactPersonEmail,
                    TaxAgentTIN AS UTIN,
                    COALESCE(Address1, '') + ' ' + COALESCE(Address2, '') AS Address,
                    MobileLine AS TelephoneNumber,
                    TaxAgent.MerchantCode,
                    LGA.StateId,
                    Address.TownID,
                    Address.LgaId,
                    LgaName,
                    'org' AS PayerType,
                    StaffNumber,
                    RegistrationNumber AS CACNumber,
                    RegTypeCode,
                    Address.RevenueOfficeID,
                    RevenueOfficeName,
                    DateCreated,
                    Organizatiocontact.TaxAgentReferenceNumber,
                    FENROTORTin
                FROM Registration.TaxAgent
                LEFT JOIN Registration.Organizatiocontact ON Organizatiocontact.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber
                LEFT JOIN Registration.ContactPerson ON ContactPerson.TaxAgentReferenceNumber = TaxAgent.TaxAgentReferenceNumber
                LEFT JOIN Registration.Address ON Address.AddressID = Organizatiocontact.AddressID
                LEFT OUTER JOIN Setting.LGA ON LGA.LgaId = Address.LgaId
                LEFT OUTER JOIN Setting.RevenueOffice ON RevenueOffice.RevenueOfficeID = Address.RevenueOfficeID
                WHERE TaxAgent.Email = @payerIdentity;

                SELECT 
                    PayerName,
                    STIN AS UTIN,
                    Address,
                    ContactName,
                    RegistrationNumber AS CACNumber,
                    'False' AS IsPramary,
                    'False' AS IsParent,
                    Email,
                    JTBTIN AS FENROTORTin,
                    PhoneNumber AS TelephoneNumber,
                    MerchantCode,
                    AdhocReg.StateId,
                    NULL AS TownID,
                    AdhocReg.LgaId,
                    LgaName,
                    BusinessTypeId,
                    BusinessOwnshipID AS BusinessOwnshipId,
                    'Adhoc' AS PayerType,
                    0,
                    NULL,
                    'AD' AS RegTypeCode,
                    NULL AS RevenueOfficeID,
                    NULL AS RevenueOfficeName,
                    NULL AS DateCreated,
                    NULL AS TaxAgentReferenceNumber,
                    NULL AS FENROTORTin
                FROM Registration.AdhocReg
                INNER JOIN Setting.LGA ON LGA.LgaId = AdhocReg.LgaId
                WHERE Email = @payerIdentity;";

        // Here the connection is created before the result list. The order has no effect, since
        // neither depends on the other and only the query below uses the connection.
        using var connection = _dapper.GetDbconnection(_appSettings.DefaultConnection);

        var result = new List<PayerInfoDto>();

        // One round trip for all three statements, each filtered by the same email value.
        using (var multi = await connection.QueryMultipleAsync(sql, new PayerIdentityParameter<string>(payerIdentity)).ConfigureAwait(false))
        {
            // Reads follow statement order, so agentPayer holds organisation rows and adhocpayer
            // holds ad-hoc rows.
            var individualPayer = await multi.ReadAsync<PayerInfoDto>();
            var agentPayer = await multi.ReadAsync<PayerInfoDto>();
            var adhocpayer = await multi.ReadAsync<PayerInfoDto>();

            // Individual rows take precedence over organisation and ad-hoc rows for the same
            // email.
            if (individualPayer.Any())
            {
                return individualPayer.ToList();
            }
            else if (agentPayer.Any())
            {
                return agentPayer.ToList();
            }
            else if (adhocpayer.Any())
            {
                return adhocpayer.ToList();
            }
            else
            {
                // Reached only when all three reads are empty.
                return result;
            }
        }
    }
}
