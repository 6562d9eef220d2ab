/*
 * Calls the payer listing and lookup endpoints through fresh test clients and checks the JSON they
 * return. Each test seeds its own rows with unique UTINs or merchant codes through the shared
 * `ApiFactory`, then finds them in the response by those keys. This matters because the database
 * also holds other tests' data. `GetAsync` asserts the status and parses the body, and `Texts`
 * projects one string property from each row. `ListRequest` adds the merchant and user headers
 * that the payer-list routes read.
 */
using System.Net;
using System.Text.Json;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Xunit;

namespace BackEnd.Tests
{
    public class PayerListTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;

        public PayerListTests(ApiFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// The status defaults to OK, so a test that omits it also asserts success.
        /// </summary>
        private async Task<JsonElement> GetAsync(string path, HttpStatusCode expected = HttpStatusCode.OK)
        {
            var response = await _factory.CreateClient().GetAsync(path);
            Assert.Equal(expected, response.StatusCode);
            return await ApiFactory.ReadJsonAsync(response);
        }

        private static IEnumerable<string> Texts(JsonElement rows, string name)
        {
            // `GetString` throws if the property holds a number or another non-string value, so
            // only string or null fields can be read this way.
            return rows.EnumerateArray().Select(x => x.GetProperty(name).GetString());
        }

        private static HttpRequestMessage ListRequest(string path, string merchantCode, int revenueOfficeId)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/api/reg/" + path);
            request.Headers.Add("Tss-Merchant", merchantCode);
            // The user header is JSON with one revenue office. For 7 it reads
            // {"UserId":1,"RevenueOffices":[7]}.
            request.Headers.Add("Tss-SerUI", "{\"UserId\":1,\"RevenueOffices\":[" + revenueOfficeId + "]}");
            return request;
        }

        [Fact]
        public async Task PendingTaxPayersAreListed()
        {
            var pending = new TaxPayerTemp { TaxpayerName = ApiFactory.Unique("Pending") };
            await _factory.SeedAsync(pending);

            var json = await GetAsync(ApiFactory.Api + "get-pending-tax-payer");

            // `Contains` is used rather than equality because rows seeded by other tests may also
            // be listed.
            Assert.Contains(pending.TaxpayerName, Texts(json.GetProperty("data"), "taxpayerName"));
        }

        [Fact]
        public async Task TaxPayersAreListed()
        {
            var payer = new Taxpayer { PayerUtin = ApiFactory.Unique("U"), PayerName = "Listed Payer" };
            await _factory.SeedAsync(payer);

            var json = await GetAsync(ApiFactory.Api + "get-tax-payer");

            var row = json.GetProperty("data").EnumerateArray().Single(x => x.GetProperty("payerUtin").GetString() == payer.PayerUtin);
            Assert.Equal("Listed Payer", row.GetProperty("payerName").GetString());
        }

        [Fact]
        public async Task TaxPayerDetailsAreFoundByEmailAndPhone()
        {
            var payer = new Taxpayer { TaxPayerReferenceNumber = ApiFactory.Unique("TP"), PayerUtin = ApiFactory.Unique("U"), Email = ApiFactory.Unique("d") + "@mail.example", FirstName = "Ada", Surname = "Obi", OtherName = "K" };
            await _factory.SeedAsync(payer, new Telephone { TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber, PhoneNo1 = "08031112222" });

            // Both query values must match the seeded email and `Telephone` row.
            var json = await GetAsync(ApiFactory.Api + "self-get-tax-payer-details?email=" + payer.Email + "&phoneNo=08031112222");

            Assert.True(json.GetProperty("succeeded").GetBoolean());
            var details = json.GetProperty("data").GetProperty("data");
            // The name is built as first name, surname, then other name, separated by spaces.
            Assert.Equal("Ada Obi K", details.GetProperty("name").GetString());
            // The `stin` field carries the payer's UTIN.
            Assert.Equal(payer.PayerUtin, details.GetProperty("stin").GetString());

            // The same email with a phone number that is not on record still returns 200, but with
            // `succeeded` false and null data.
            var otherPhone = await GetAsync(ApiFactory.Api + "self-get-tax-payer-details?email=" + payer.Email + "&phoneNo=08039998888");
            Assert.False(otherPhone.GetProperty("succeeded").GetBoolean());
            Assert.Equal(JsonValueKind.Null, otherPhone.GetProperty("data").ValueKind);
        }

        [Fact]
        public async Task CleanUpRecordsAreReported()
        {
            var record = new PayerCleanUpRecords { RetainUtin = ApiFactory.Unique("R"), DeletedUtin = ApiFactory.Unique("D"), DateDeleted = DateTime.Now };
            await _factory.SeedAsync(record);

            var json = await GetAsync(ApiFactory.Api + "get-payer-cleanup-records-report");

            var row = json.GetProperty("data").EnumerateArray().Single(x => x.GetProperty("retainUtin").GetString() == record.RetainUtin);
            Assert.Equal(record.DeletedUtin, row.GetProperty("deletedUtin").GetString());
        }

        [Fact]
        public async Task StinIsValidatedWithItsContactFlags()
        {
            var payer = new Taxpayer { PayerUtin = ApiFactory.Unique("S"), Email = "s@mail.example" };
            await _factory.SeedAsync(payer);

            var flag = await GetAsync(ApiFactory.Api + "validate-stin?STIN=" + payer.PayerUtin);
            var detail = await GetAsync(ApiFactory.Api + "validate-stin-new?STIN=" + payer.PayerUtin);
            var unknown = await GetAsync(ApiFactory.Api + "validate-stin?STIN=" + ApiFactory.Unique("S"));

            Assert.Equal("Valid", flag.GetProperty("message").GetString());
            // An unknown STIN is still answered with 200; the result is carried in the message
            // text.
            Assert.Equal("Invalid", unknown.GetProperty("message").GetString());
            var status = detail.GetProperty("data");
            // Only the email was seeded, so only the email flag is set. There is no TIN on the
            // payer and no telephone row for it.
            Assert.True(status.GetProperty("email").GetBoolean());
            Assert.False(status.GetProperty("taxId").GetBoolean());
            Assert.False(status.GetProperty("phoneNo").GetBoolean());
        }

        [Fact]
        public async Task PayersOfAMerchantAreListedWithHighNetWorthIndividualsOnRequest()
        {
            var merchant = ApiFactory.Unique("M");
            var organisation = new TaxPayerOrganisation { Utin = ApiFactory.Unique("O"), OrganisationName = "Org Ltd", MerchantCode = merchant };
            var individual = new HighNetWorthIndividual { Utin = ApiFactory.Unique("H"), FirstName = "Ada", LastName = "Obi", MerchantCode = merchant };
            await _factory.SeedAsync(organisation, individual);

            // Without the query flag, the only row for this merchant is the organisation, with
            // type code "CO".
            var organisationsOnly = await GetAsync("/api/reg/payers/" + merchant);
            // With `filterOutHighNetWorthIndividuals=true`, the list holds both payers.
            var both = await GetAsync("/api/reg/payers/" + merchant + "?filterOutHighNetWorthIndividuals=true");

            Assert.Equal(new[] { "CO" }, Texts(organisationsOnly.GetProperty("data"), "registrationTypeCode"));
            var rows = both.GetProperty("data").EnumerateArray().ToDictionary(x => x.GetProperty("payerUtin").GetString(), x => x.GetProperty("payerName").GetString());
            // The individual's payer name joins `FirstName` and `LastName` with a space.
            Assert.Equal("Ada Obi", rows[individual.Utin]);
            Assert.Equal("Org Ltd", rows[organisation.Utin]);
        }

        [Fact]
        public async Task PayerListKeepsToTheUsersRevenueOffices()
        {
            var merchant = ApiFactory.Unique("M");
            // Two payers under one merchant differ only in revenue office. The user header names
            // office 7, so only the first may be returned.
            var inOffice = new Taxpayer { PayerUtin = ApiFactory.Unique("U"), MerchantCode = merchant, RevenueOfficeId = 7 };
            var elsewhere = new Taxpayer { PayerUtin = ApiFactory.Unique("U"), MerchantCode = merchant, RevenueOfficeId = 8 };
            await _factory.SeedAsync(inOffice, elsewhere);
            var client = _factory.CreateClient();

            var list = await ApiFactory.ReadJsonAsync(await client.SendAsync(ListRequest("payerList", merchant, 7)));
            var list1 = await ApiFactory.ReadJsonAsync(await client.SendAsync(ListRequest("payerList1", merchant, 7)));
            var test = await ApiFactory.ReadJsonAsync(await client.SendAsync(ListRequest("payerListtest", merchant, 7)));

            // These routes return PascalCase property names. `payerListtest` returns a bare array
            // rather than a `data` envelope.
            Assert.Equal(new[] { inOffice.PayerUtin }, Texts(list.GetProperty("data"), "PayerUtin"));
            Assert.Equal(new[] { inOffice.PayerUtin }, Texts(list1.GetProperty("data"), "PayerUtin"));
            Assert.Equal(new[] { inOffice.PayerUtin }, Texts(test, "PayerUtin"));
        }

        [Theory]
        [InlineData("payerList")]
        [InlineData("payerListtest")]
        public async Task PayerListWithoutMerchantHeaderIsRefused(string path)
        {
            // A payer exists to list, and the user header is present. The request lacks only
            // `Tss-Merchant`, so the 400 is tied to that missing header.
            await _factory.SeedAsync(new Taxpayer { PayerUtin = ApiFactory.Unique("U"), MerchantCode = "DALVEVO", RevenueOfficeId = 2 });
            var request = new HttpRequestMessage(HttpMethod.Get, "/api/reg/" + path);
            request.Headers.Add("Tss-SerUI", "{\"RevenueOffices\":[]}");

            var response = await _factory.CreateClient().SendAsync(request);

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }
    }
}
