/*
 * Groups the request and response shapes for looking up, listing and registering tax payers and
 * tax agents; all are nested inside InternalPayersDto, which holds no data of its own. The types
 * are property bags with only a few computed properties, so any defaulting or validation happens
 * wherever they are filled. JSON names are pinned by two different serializers: JsonProperty
 * attributes affect only Newtonsoft.Json, and JsonPropertyName attributes affect only
 * System.Text.Json, so the serializer that binds a class decides whether its attributes apply.
 * Several classes repeat the same fields with different nullability or numeric types, so copying
 * values between them needs explicit conversion.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Application.Dtos
{
    public class InternalPayersDto
    {
        /// <summary>
        /// Input pair for a payer lookup; neither key is checked here for null or empty.
        /// </summary>
        public class FetchPayerInput
        {
            public string Utin { get; set; }
            public string MerchantCode { get; set; }
        }

        /// <summary>
        /// Flat response for one registration lookup, holding status fields, the payer's details at
        /// top level and a separate nested ResponseObject.
        /// </summary>
        public class RegistrationInfoObjectResponse
        {
            public string Utin { get; set; }
            public string MerchantCode { get; set; }
            public string StatusCode { get; set; }
            public string StatusMessage { get; set; }

            /// <summary>
            /// Success means StatusCode is exactly "00": "0", " 00", null or any other code all
            /// give false. With no setter, it always reflects the current StatusCode and cannot be
            /// stored separately.
            /// </summary>
            public bool IsSuccessful => StatusCode == "00";

            /// <summary>
            /// Held beside the top-level payer fields; nothing here copies values between the two,
            /// so they can disagree.
            /// </summary>
            public RegistrationInfoObject ResponseObject { get; set; }
            public string TaxPayerReferenceNumber { get; set; }
            public string TaxAgentReferenceNumber { get; set; }
            public string PayerUtin { get; set; }
            public string CourtesyTitle { get; set; }
            public string Surname { get; set; }
            public string FirstName { get; set; }
            public string OtherName { get; set; }
            /// <summary>
            /// Non-nullable, so an absent birth date reads as DateTime.MinValue rather than null;
            /// RegistrationPullResponse uses DateTime? for the same field.
            /// </summary>
            public DateTime DateofBirth { get; set; }
            public int? GenderId { get; set; }
            public string GenderType { get; set; }
            public int? MaritalStatusId { get; set; }
            public string MaritalStatusType { get; set; }
            public string Occupation { get; set; }
            public string Email { get; set; }
            public string PhoneNo { get; set; }
            public string PhoneNo2 { get; set; }
            public DateTime DateCreated { get; set; }
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            public int? LgaID { get; set; }
            public string LgaName { get; set; }
            public int? StateID { get; set; }
            public string StateName { get; set; }
            public string StateCode { get; set; }
            public string CountryCode { get; set; }
            public string CountryName { get; set; }
            public string Capital { get; set; }
            public string ChannelCode { get; set; }
            public string ChannelName { get; set; }
            public int? RevenueOfficeID { get; set; }
            public string RevenueOfficeName { get; set; }
            /// <summary>
            /// Items are typed as object, so stream entries keep whatever shape the serializer
            /// produced and must be cast or re-read; the list is null unless set.
            /// </summary>
            public IEnumerable<object> TaxPayerStreams { get; set; }
        }

        /// <summary>
        /// Payer summary made of name and address parts, whose display strings PayerName and
        /// Addresses build on each read.
        /// </summary>
        public class RegistrationInfoObject
        {
            public string PayerUtin { get; set; }
            public string Surname { get; set; }
            public string FirstName { get; set; }
            public string OtherName { get; set; }
            public string CourtesyTitle { get; set; }
            public string MerchantCode { get; set; }
            public string StateName { get; set; }
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            public string LgaName { get; set; }
            public string Telephone { get; set; }
            public string Email { get; set; }
            public string Occupation { get; set; }
            public string PayerType { get; set; }
            public string OrganizationName { get; set; }
            public string ReferenceNumber { get; set; }
            public string RegType { get; set; }
            public int? LgaId { get; set; }

            /// <summary>
            /// Joins the four name parts with single spaces, and a null part becomes an empty
            /// string while its spaces remain. Example: CourtesyTitle null, Surname "Doe",
            /// FirstName "Jan", OtherName null gives " Doe Jan " with a leading and a trailing
            /// space.
            /// </summary>
            public string PayerName => CourtesyTitle + " " + Surname + " " + FirstName + " " + OtherName;
            /// <summary>
            /// Builds Address1, a comma, Address2, then City and LgaName after spaces, with nulls
            /// treated as empty. Example: "5 Main St", null, "Northtown", "Central" gives "5 Main
            /// St, Northtown Central"; all four null gives a comma and two spaces.
            /// </summary>
            public string Addresses => Address1 + "," + Address2 + " " + City + " " + LgaName;
            /// <summary>
            /// Stored separately from Addresses; setting one does not change the other.
            /// </summary>
            public string Address { get; set; }
        }


        /// <summary>
        /// Pairs a list of rows with a total count; with Newtonsoft.Json the keys are the lowercase
        /// data and totalCount.
        /// </summary>
        public class DataGridResult<T>
        {
            public DataGridResult()
            {
                // Starts as an empty list, so Data can be read or added to without a null check; a
                // null assigned later replaces it.
                Data = new List<T>();
            }

            [JsonProperty("data")]
            public List<T> Data { get; set; }

            /// <summary>
            /// Set independently of Data; nothing makes it equal Data.Count, so it can describe
            /// more rows than Data holds.
            /// </summary>
            [JsonProperty("totalCount")]
            public int TotalCount { get; set; }
        }

        /// <summary>
        /// Listing row for a tax agent, with agency, business-class, location and revenue-office
        /// fields.
        /// </summary>
        public class TaxAgents
        {
            public string PayerUtin { get; set; }
            public string PayerName { get; set; }
            public string Address { get; set; }
            public string PhoneNo { get; set; }
            public string ReferenceNumber { get; set; }
            public string AgencyCode { get; set; }
            public string AgencyName { get; set; }
            public string BusinessTypeName { get; set; }
            /// <summary>
            /// A long here, but RegistrationPullResponseAgent and FetchAgent hold BusinessClassId
            /// as a string and PayerDto as int?, so moving it between these classes needs a
            /// conversion.
            /// </summary>
            public long BusinessClassId { get; set; }
            public string LgaName { get; set; }
            public long LgaId { get; set; }
            public string UIN { get; set; }
            public string TIN { get; set; }
            public string FENROTORTin { get; set; }
            public string ContactName { get; set; }
            public string Email { get; set; }
            public string TypeOfCustomer { get; set; }
            public string MetaData { get; set; }
            public string AgencyMerchantCode { get; set; }
            public int? RevenueOfficeID { get; set; }
            public string RevenueOfficeName { get; set; }
            public long StateId { get; set; }
            public string StateName { get; set; }
            public int? BusinessTypeID { get; set; }
            public int? BusinessOwnshipID { get; set; }
            public string BusinessOwnship { get; set; }
            /// <summary>
            /// Both dates are nullable, so a row may have no creation or last-payment date.
            /// </summary>
            public DateTime? DateCreated { get; set; }
            public DateTime? DateLastPaid { get; set; }
        }


        /// <summary>
        /// Listing row for a tax payer that keeps the name both as parts and as one PayerName
        /// string.
        /// </summary>
        public class TaxPayers
        {
            public string PayerUtin { get; set; }
            public string TaxPayerReferenceNumber { get; set; }
            public string CourtesyTitle { get; set; }
            public string LastName { get; set; }
            public string FirstName { get; set; }
            public string Othernames { get; set; }
            /// <summary>
            /// Not built from CourtesyTitle, LastName, FirstName and Othernames; it holds whatever
            /// value was set.
            /// </summary>
            public string PayerName { get; set; }
            public string Address { get; set; }
            public string Phone { get; set; }
            public string Email { get; set; }
            public string TaxpayerId { get; set; }
            public string MerchantCode { get; set; }
            public string FENROTORTin { get; set; }
            public string RegistrationNumber { get; set; }
            public string RegistrationTypeCode { get; set; }
            public string IdentityNo { get; set; }
            public int? GenderId { get; set; }
            public int? MaritalStatusId { get; set; }
            public int? OccupationId { get; set; }
            public int? StateId { get; set; }
            public int? LgaId { get; set; }
            public int? TownId { get; set; }
            public int? RevenueOfficeId { get; set; }
            public string RevenueOfficeName { get; set; }
            public DateTime? CreatedDate { get; set; }
        }
        /// <summary>
        /// Describes the calling user: id, names, linked revenue offices, a reference number and a
        /// self-service flag.
        /// </summary>
        public class ServiceUserInfo
        {
            public long UserId { get; set; }
            public string Username { get; set; }
            public string Fullname { get; set; }
            /// <summary>
            /// Not initialized, so it stays null until assigned; code that iterates it must handle
            /// null.
            /// </summary>
            public List<long> RevenueOffices { get; set; }
            public string ReferenceNumber { get; set; }
            public bool IsSelfServiceUser { get; set; }
        }

        /// <summary>
        /// Minimal payer reference: reference number, UTIN, name and an optional revenue office id.
        /// </summary>
        public class TaxPayerDto
        {
            public string TaxPayerReferenceNumber { get; set; }
            public string PayerUtin { get; set; }
            public string PayerName { get; set; }
            public int? RevenueOfficeID { get; set; }
        }

        public class TaxPayerViewModel
        {
            /// <summary>
            /// JsonPropertyName affects only System.Text.Json; on all three properties it fixes the
            /// key to the exact property name, so a camelCase naming policy does not rename them.
            /// </summary>
            [JsonPropertyName("TaxPayerReferenceNumber")]
            public string TaxPayerReferenceNumber { get; set; }

            [JsonPropertyName("PayerUtin")]
            public string PayerUtin { get; set; }

            [JsonPropertyName("PayerName")]
            public string PayerName { get; set; }
        }

        /// <summary>
        /// Only the first three properties have pinned System.Text.Json names; MerchantCode,
        /// RevenueOfficeId and RevenueOfficeName follow whatever naming policy the serializer
        /// applies.
        /// </summary>
        public class TaxAgentViewModel
        {
            [JsonPropertyName("TaxAgentReferenceNumber")]
            public string TaxAgentReferenceNumber { get; set; }

            [JsonPropertyName("TaxAgentName")]
            public string TaxAgentName { get; set; }

            [JsonPropertyName("TaxAgentUtin")]
            public string TaxAgentUtin { get; set; }
            public string MerchantCode { get; set; }
            /// <summary>
            /// A non-nullable long, so an agent with no office reads as 0, unlike the int?
            /// RevenueOfficeID used in most other classes here.
            /// </summary>
            public long RevenueOfficeId { get; set; }
            public string RevenueOfficeName { get; set; }
        }

        /// <summary>
        /// Lookup result with identifiers, metadata, customer type and revenue office, all
        /// optional.
        /// </summary>
        public class Fetchinfo
        {
            public string UTIN { get; set; }
            public string MerchantCode { get; set; }
            public string UIN { get; set; }
            public string MetaData { get; set; }
            public int? CustomerTypeID { get; set; }
            public string CustomerTypeName { get; set; }
            public int? RevenueOfficeID { get; set; }
            public string RevenueOfficeName { get; set; }
        }
        /// <summary>
        /// Single-field wrapper whose Newtonsoft key is pinned to "Utin"; PayerUtinDto has the same
        /// shape.
        /// </summary>
        public class PayerUtin
        {
            [JsonProperty("Utin")]
            public string Utin { get; set; }
        }

        /// <summary>
        /// Generic registration response envelope: the payload type T appears twice, as
        /// ResponseObject and as Data, beside status, customer-type, bank and transaction fields.
        /// </summary>
        public class RegResponse<T>
        {
            public string UTIN { get; set; }
            public string MerchantCode { get; set; }
            public string StatusCode { get; set; }
            public string StatusMessage { get; set; }
            /// <summary>
            /// Typed as object, so it can hold a string, a number or a nested JSON value as
            /// deserialized; check its runtime type before using it.
            /// </summary>
            public object ReferenceNumber { get; set; }
            public T ResponseObject { get; set; }
            public string UIN { get; set; }
            public string MetaData { get; set; }
            public int? CustomerTypeID { get; set; }
            public string CustomerTypeName { get; set; }
            public int? RevenueOfficeID { get; set; }
            public string RevenueOfficeName { get; set; }
            public string Source { get; set; }
            /// <summary>
            /// A bool separate from StatusCode; nothing here ties the two together, so a response
            /// can set one without the other.
            /// </summary>
            public bool Succeeded { get; set; }
            public T Data { get; set; }
            public string BankName { get; set; }
            public string BankAccount { get; set; }
            /// <summary>
            /// The numbered bank fields are independent pairs matched only by suffix (BankName1
            /// with BankAccount1 and so on), with no collection or count linking them.
            /// </summary>
            public string BankName1 { get; set; }
            public string BankAccount1 { get; set; }
            public string BankName2 { get; set; }
            public string BankAccount2 { get; set; }
            public string BankName3 { get; set; }
            public string BankAccount3 { get; set; }
            public string TransactionInfo { get; set; }
            public string LoanInfo { get; set; }
            /// <summary>
            /// The property name is lowercase, so without a naming policy or attribute the JSON key
            /// is newData.
            /// </summary>
            public NewData newData { get; set; }
        }

        /// <summary>
        /// Payer fetch result with personal, contact, address, photo, location, revenue-office and
        /// status fields.
        /// </summary>
        public class FecthPayer
        {
            public string TaxPayerReferenceNumber { get; set; }

            public string TaxAgentReferenceNumber { get; set; }

            public string PayerUtin { get; set; }

            public string Surname { get; set; }

            public string FirstName { get; set; }

            public string OtherName { get; set; }

            /// <summary>
            /// DateofBirth and DateCreated are non-nullable here, so absent values read as
            /// DateTime.MinValue; RegistrationPullResponse makes both nullable.
            /// </summary>
            public DateTime DateofBirth { get; set; }

            public string PhoneNo { get; set; }

            public string PhoneNo2 { get; set; }

            public string PhoneNo3 { get; set; }

            public string Email { get; set; }

            public string Occupation { get; set; }

            public DateTime DateCreated { get; set; }

            public string Address1 { get; set; }

            public string Address2 { get; set; }

            public string City { get; set; }

            public int? LgaID { get; set; }
            public string LgaName { get; set; }

            public int? GenderId { get; set; }

            public string GenderType { get; set; }

            public int? MaritalStatusId { get; set; }

            public string MaritalStatusType { get; set; }

            /// <summary>
            /// Both Newtonsoft.Json and System.Text.Json write a byte[] as a base64 string;
            /// ContentType and FileName travel beside it as plain strings.
            /// </summary>
            public byte[] Photograph { get; set; }

            public string ContentType { get; set; }

            public string FileName { get; set; }

            public string Signature { get; set; }

            public string CourtesyTitle { get; set; }

            public string CountryCode { get; set; }

            public string Capital { get; set; }

            public string CountryName { get; set; }

            public string ChannelCode { get; set; }

            public string ChannelName { get; set; }

            public int? StateID { get; set; }

            public string StateName { get; set; }

            public string StateCode { get; set; }

            public string MerchantCode { get; set; }

            /// <summary>
            /// An int? here, while RegistrationPullResponse uses long? RevenueOfficeId for the same
            /// office, so a long value above int.MaxValue does not fit back into this field.
            /// </summary>
            public int? RevenueOfficeID { get; set; }

            public string RevenueOfficeName { get; set; }
            public string StatusMessage { get; set; }
            public string StatusCode { get; set; }
        }

        /// <summary>
        /// Carries the same payer fields as FecthPayer, but with nullable dates, a long?
        /// RevenueOfficeId, and extra FenrotorTin, PhotographFileName, RegMode and IsActive fields.
        /// </summary>
        public class RegistrationPullResponse
        {
            public string TaxPayerReferenceNumber { get; set; }

            public string TaxAgentReferenceNumber { get; set; }

            public string PayerUtin { get; set; }

            public string Surname { get; set; }

            public string FirstName { get; set; }

            public string OtherName { get; set; }

            public DateTime? DateofBirth { get; set; }

            public string PhoneNo { get; set; }

            public string PhoneNo2 { get; set; }

            public string PhoneNo3 { get; set; }

            public string Email { get; set; }

            public string Occupation { get; set; }

            public DateTime? DateCreated { get; set; }

            public string Address1 { get; set; }

            public string Address2 { get; set; }

            public string City { get; set; }

            public int? LgaID { get; set; }

            public string LgaName { get; set; }

            public int? GenderId { get; set; }

            public string GenderType { get; set; }

            public int? MaritalStatusId { get; set; }

            public string MaritalStatusType { get; set; }

            public byte[] Photograph { get; set; }

            public string ContentType { get; set; }

            public string FileName { get; set; }

            public string Signature { get; set; }

            public string CourtesyTitle { get; set; }

            public string CountryCode { get; set; }

            public string Capital { get; set; }

            public string CountryName { get; set; }

            public string ChannelCode { get; set; }

            public string ChannelName { get; set; }

            public int? StateID { get; set; }

            public string StateName { get; set; }

            public string StateCode { get; set; }

            public string MerchantCode { get; set; }

            public long? RevenueOfficeId { get; set; }

            public string FenrotorTin { get; set; }

            public string PhotographFileName { get; set; }

            public string RegMode { get; set; }

            /// <summary>
            /// Non-nullable, so an unset record reads as inactive (false).
            /// </summary>
            public bool IsActive { get; set; }

            public string RevenueOfficeName { get; set; }
            public string StatusCode { get; set; }
            public string StatusMessage { get; set; }
        }

        /// <summary>
        /// Tax agent pull result: company, contact-person, address, channel and status fields,
        /// followed by a second block of taxpayer, employer, owner, employee and bank fields.
        /// </summary>
        public class RegistrationPullResponseAgent
        {
            public string TaxAgentReferenceNumber { get; set; }

            public string FenrotorTin { get; set; }

            public string OrganizationName { get; set; }

            public string TaxAgentTIN { get; set; }

            public string RegistrationNumber { get; set; }

            public DateTime? RegistrationDate { get; set; }

            public string MerchantCode { get; set; }

            public string LandLine { get; set; }

            public string MobileLine { get; set; }

            public string Email { get; set; }

            public DateTime? Datecreated { get; set; }

            public int? BusinessOwnshipID { get; set; }

            public string BusinessOwnshipName { get; set; }

            public int? BusinessTypeID { get; set; }

            public string BusinessClassId { get; set; }

            public string BusinessClassName { get; set; }

            public string BusinessTypeName { get; set; }

            public string Name { get; set; }

            public string Designation { get; set; }

            public string CPEmail { get; set; }

            public string BranchName { get; set; }

            public string Phone { get; set; }

            public string AltPhone { get; set; }

            public string Address1 { get; set; }

            public string Address2 { get; set; }

            public string City { get; set; }

            public int? LgaID { get; set; }

            public string LgaName { get; set; }

            public string StateName { get; set; }

            public string StateCode { get; set; }

            public string CountryName { get; set; }

            public string Capital { get; set; }

            public string CountryCode { get; set; }

            public string ChannelCode { get; set; }

            public int? RevenueOfficeID { get; set; }

            public string ChannelName { get; set; }

            public string RevenueOfficeName { get; set; }
            public string StatusCode { get; set; }
            public string StatusMessage { get; set; }
            /// <summary>
            /// Sits beside TaxAgentReferenceNumber; nothing here links the two values.
            /// </summary>
            public string ReferenceNumber { get; set; }
            public string UniqueTransId { get; set; }
            public string ClassificationId { get; set; }
            public string TaxpayerType { get; set; }
            public string TinNumber { get; set; }
            public string BranchCode { get; set; }
            public string TaxOfficeCode { get; set; }
            public string ResidentTownshipCode { get; set; }
            public int? SubTownshipId { get; set; }
            public int? TaxpayerRevenueOfficeId { get; set; }
            public int? HeadOfficeRevenueOfficeId { get; set; }
            public string ParentTinNumber { get; set; }
            public string ParentTaxpayerType { get; set; }
            public string TaxpayerName_EN { get; set; }
            public string TaxpayerName_MM { get; set; }
            public DateTime? BusinessStartDate { get; set; }
            public DateTime? BusinessEndDate { get; set; }
            public string BirthRegistrationCardNumber { get; set; }
            public string EmployerName_EN { get; set; }
            public string EmployerName_MM { get; set; }
            public string NormalizedEmployerName_EN { get; set; }
            public string EmployerEmailAddress { get; set; }
            public string EmployerOfficeContactPhone { get; set; }
            public string EmployerContactPerson { get; set; }
            public string OwnerName_EN { get; set; }
            public string OwnerName_MM { get; set; }
            public string NormalizedOwnerName_EN { get; set; }
            public string OwnerEmailAddress { get; set; }
            public string OwnerPhoneNumber { get; set; }
            public string OwnerResidentPhoneNumber { get; set; }
            public string OwnerOfficeContactPerson { get; set; }
            public string OwnerOfficeContactPhoneNumber { get; set; }
            public string EmployeeName_MM { get; set; }
            public string EmployeeFatherName_MM { get; set; }
            public string EmployeeNormalizedName_EN { get; set; }
            public string EmployeeNationalRegistrationCardNumber { get; set; }
            public DateTime? EmployeeBirthdate { get; set; }
            public string EmployeeEmailAddress { get; set; }
            public string EmployeePhNumber { get; set; }
            public string EmployeePosition { get; set; }
            public int? PositionId { get; set; }
            public string EmployeeECIStatus { get; set; }
            /// <summary>
            /// Four numbered bank name and account pairs, matched by suffix, with no count of how
            /// many are filled.
            /// </summary>
            public string EmployeeBankName { get; set; }
            public string EmployeeBankAccount { get; set; }
            public string EmployeeBankName1 { get; set; }
            public string EmployeeBankAccount1 { get; set; }
            public string EmployeeBankName2 { get; set; }
            public string EmployeeBankAccount2 { get; set; }
            public string EmployeeBankName3 { get; set; }
            public string EmployeeBankAccount3 { get; set; }
        }
        /// <summary>
        /// The property names are lowercase, so with no naming policy or a camelCase one the JSON
        /// keys are returnCode and returnMessage.
        /// </summary>
        public class PayerReturnMessage
        {
            public string returnCode { get; set; }
            public string returnMessage { get; set; }
        }

        /// <summary>
        /// This carries the same agent fields as RegistrationPullResponseAgent without FenrotorTin, plus
        /// StatusCode and StatusMessage.
        /// </summary>
        public class FetchAgent
        {
            public string StatusCode { get; set; }
            public string StatusMessage { get; set; }

            public string TaxAgentReferenceNumber { get; set; }

            public string OrganizationName { get; set; }

            public string TaxAgentTIN { get; set; }

            public string RegistrationNumber { get; set; }

            public DateTime? RegistrationDate { get; set; }

            public string MerchantCode { get; set; }

            public string LandLine { get; set; }

            public string MobileLine { get; set; }

            public string Email { get; set; }

            public DateTime? Datecreated { get; set; }

            public int? BusinessOwnshipID { get; set; }

            public string BusinessOwnshipName { get; set; }

            public int? BusinessTypeID { get; set; }

            public string BusinessClassId { get; set; }

            public string BusinessClassName { get; set; }

            public string BusinessTypeName { get; set; }

            public string Name { get; set; }

            public string Designation { get; set; }

            public string CPEmail { get; set; }

            public string BranchName { get; set; }

            public string Phone { get; set; }

            public string AltPhone { get; set; }

            public string Address1 { get; set; }

            public string Address2 { get; set; }

            public string City { get; set; }

            public int? LgaID { get; set; }

            public string LgaName { get; set; }

            public string StateName { get; set; }

            public string StateCode { get; set; }

            public string CountryName { get; set; }

            public string Capital { get; set; }

            public string CountryCode { get; set; }

            public string ChannelCode { get; set; }

            public int? RevenueOfficeID { get; set; }

            public string ChannelName { get; set; }

            public string RevenueOfficeName { get; set; }
        }


        /// <summary>
        /// Transaction details attached to a registration lookup response.
        /// </summary>
        public class NewData
        {
            /// <summary>
            /// Every field, including TransactionDate and RegDate, is a string, so nothing here
            /// parses dates or step numbers; callers must parse them before comparing or sorting.
            /// </summary>
            public string Lsd { get; set; }
            public string UniqueTransId { get; set; }
            public string SelectionId { get; set; }
            public string StepNo { get; set; }
            public string Section { get; set; }
            public string SmapId { get; set; }
            public string TransactionDate { get; set; }
            public string RegDate { get; set; }
            public string TaxAgentType { get; set; }
        }
    }
}
