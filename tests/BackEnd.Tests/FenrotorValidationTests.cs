/*
 * Posts payer validation requests to validate-payer-fenrotor through ValidateAsync and checks the
 * status code, message and data payload. Cases with fixed TINs depend on what the configured
 * outside services return for those numbers. Cases with TINs from Unique first seed a local
 * taxpayer or agent, so the answer comes from the store. The cases show name matching that trims
 * and ignores case for individuals but not for organisations. They also show that a TIN already
 * held locally is answered before any name check.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Xunit;

namespace BackEnd.Tests
{
    public class FenrotorValidationTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;

        public FenrotorValidationTests(ApiFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task IndividualTinWithMatchingNamesIsValid()
        {
            // "amaka " has a trailing space and lowercase, yet matches and comes back as "Amaka",
            // so individual names are trimmed and compared without case.
            var (status, json) = await ValidateAsync(1, "8100000084", "amaka ", "Wt8Plain", null, null);

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.True(json.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Validation was successful for provided Fenrotor - 8100000084", json.GetProperty("message").GetString());
            var data = json.GetProperty("data");
            Assert.Equal(("Amaka", 1, "02"), (data.GetProperty("first_Name").GetString(), data.GetProperty("payerType").GetInt32(), data.GetProperty("responseCode").GetString()));
            Assert.Equal("WT8-TP-84", data.GetProperty("taxPayerRecords")[0].GetProperty("taxPayerReferenceNo").GetString());
        }

        /// <summary>
        /// The first row matches only because it supplies the other name "bayo". The same TIN and
        /// names without it are refused in the invalid cases.
        /// </summary>
        [Theory]
        [InlineData(1, "8100000083", "Tunde", "Wt8Valid", "bayo", null, "Validation was successful for provided Fenrotor - 8100000083", "02")]
        [InlineData(2, "8200000081", null, null, null, "Wt8 Trading Ltd", "Validation was successful for Fenrotor - 8200000081.", "03")]
        public async Task MatchingMiddleNameOrOrganisationIsValid(int payerType, string tin, string first, string last, string other, string organisation, string message, string code)
        {
            var (status, json) = await ValidateAsync(payerType, tin, first, last, other, organisation);

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(message, json.GetProperty("message").GetString());
            Assert.Equal(code, json.GetProperty("data").GetProperty("responseCode").GetString());
        }

        [Theory]
        [InlineData(1, "8100000084", null, " ", null, null, "FirstName and LastName are required field.", null)]
        [InlineData(1, "8100009999", "Amaka", "Wt8Plain", null, null, "Validation failed for provided Fenrotor 8100009999, kindly review the provided details and try again.", null)]
        [InlineData(1, "8100000084", "Amaka", "Wt8Other", null, null, "Validation failed for provided Fenrotor 8100000084, kindly review the provided details and try again.", "Amaka")]
        [InlineData(1, "8100000083", "Tunde", "Wt8Valid", null, null, "Name difference in STIN & Tax ID, kindly contact the nearest IRS office to resolve the difference.", "Tunde")]
        [InlineData(2, "8200000081", null, null, null, "", "Organization name is required.", null)]
        [InlineData(2, "8200000081", null, null, null, "WT8 TRADING LTD", "Name difference in STIN & Tax ID, kindly contact the nearest IRS office to resolve the difference.", null)]
        [InlineData(3, "8100000084", "Amaka", "Wt8Plain", null, null, "System failed to validate FENROTOR - 8100000084 provided, kindly review and try again.", null)]
        public async Task InvalidRequestsAreRefusedWithTheirReason(int payerType, string tin, string first, string last, string other, string organisation, string message, string registerFirstName)
        {
            var (status, json) = await ValidateAsync(payerType, tin, first, last, other, organisation);

            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.False(json.GetProperty("succeeded").GetBoolean());
            Assert.Equal(message, json.GetProperty("message").GetString());
            // The data payload is present even on refusal. first_Name is non-null only where a
            // record was found.
            Assert.Equal(registerFirstName, json.GetProperty("data").GetProperty("first_Name").GetString());
        }

        [Theory]
        [InlineData("held@wt8.example", HttpStatusCode.OK, "01", "This TIN is already registered with this email address - he***@wt8.example")]
        [InlineData(null, HttpStatusCode.BadRequest, "00", "This TIN is already registered. Please visit the tax office for further assistance.")]
        public async Task TinHeldByALocalTaxpayerIsAnsweredFromTheStore(string email, HttpStatusCode expected, string code, string message)
        {
            // A unique TIN ensures the only holder is the taxpayer seeded next.
            var tin = ApiFactory.Unique("81");
            await _factory.SeedAsync(new Taxpayer { TaxPayerReferenceNumber = ApiFactory.Unique("TP"), PayerUtin = ApiFactory.Unique("U"), FENROTORTin = tin, Email = email });

            var (status, json) = await ValidateAsync(1, tin, "Amaka", "Wt8Plain", null, null);

            // With a stored email the answer is 200 and code "01", with the address masked to its
            // first two characters. Without one it is 400 and code "00". StartsWith allows further
            // text after the checked part.
            Assert.Equal(expected, status);
            Assert.Equal(code, json.GetProperty("data").GetProperty("responseCode").GetString());
            Assert.StartsWith(message, json.GetProperty("message").GetString());
        }

        [Fact]
        public async Task TinOfARegisteredTaxAgentIsRefused()
        {
            var tin = ApiFactory.Unique("82");
            // The agent holds the TIN, so the request is refused as already registered rather than
            // checked against names.
            await _factory.SeedAsync(new TaxAgent { FENROTORTin = tin, OrganizationName = "Wt8 Agent Ltd" });

            var (status, json) = await ValidateAsync(2, tin, null, null, null, "Wt8 Agent Ltd");

            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal($"FenrotorTin {tin} in this request already registered.", json.GetProperty("message").GetString());
        }

        private async Task<(HttpStatusCode, JsonElement)> ValidateAsync(int payerType, string tin, string first, string last, string other, string organisation)
        {
            // The anonymous object's names set the JSON fields that the endpoint binds.
            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "validate-payer-fenrotor",
                new { payerType, fenrotor = tin, firstName = first, lastName = last, otherName = other, organisationName = organisation });
            return (response.StatusCode, await ApiFactory.ReadJsonAsync(response));
        }
    }
}
