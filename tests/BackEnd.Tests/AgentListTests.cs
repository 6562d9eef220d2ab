/*
 * Integration tests for the endpoints that list tax agents, registration requests and ad hoc
 * payers, run through a client from the shared ApiFactory. Each test seeds rows with distinct
 * TINs, names or reference numbers, fetches a list and checks which seeded rows it includes or
 * leaves out. Tests in the class share one fixture through IClassFixture, so most assertions use
 * Contains, DoesNotContain or a lookup by reference. Whole-list counts appear only where the
 * test's merchant code comes from ApiFactory.Unique.
 */
using System.Net;
using System.Text.Json;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Xunit;

namespace BackEnd.Tests
{
    public class AgentListTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;

        public AgentListTests(ApiFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// The status is asserted before "data" is read, so an error answer fails the test here
        /// rather than at a missing property.
        /// </summary>
        private async Task<JsonElement> DataAsync(string path)
        {
            var response = await _factory.CreateClient().GetAsync(path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return (await ApiFactory.ReadJsonAsync(response)).GetProperty("data");
        }

        private static IEnumerable<string> Texts(JsonElement rows, string name)
        {
            return rows.EnumerateArray().Select(x => x.GetProperty(name).GetString());
        }

        /// <summary>
        /// isParent separates main agents (true) from branches (false). Both it and isActive are
        /// nullable.
        /// </summary>
        private static TaxAgent Agent(string merchantCode, bool? isParent, bool? isActive = true)
        {
            return new TaxAgent { TaxAgentTin = ApiFactory.Unique("A"), OrganizationName = ApiFactory.Unique("Org"), MerchantCode = merchantCode, IsParent = isParent, IsActive = isActive };
        }

        [Fact]
        public async Task MainAgentsOfTheMerchantAndAllCorporateAgentsAreListed()
        {
            var main = Agent("MERCHANT001", true);
            var otherMerchant = Agent(ApiFactory.Unique("M"), true);
            var branch = Agent("MERCHANT001", false);
            await _factory.SeedAsync(main, otherMerchant, branch);

            // The test expects the main-agent list to hold only parent agents of MERCHANT001. The
            // corporate list, by contrast, is expected to include agents of every merchant and
            // branches as well.
            var mainList = Texts(await DataAsync(ApiFactory.Api + "get-main-tax-agents"), "taxAgentUtin").ToList();
            var allList = Texts(await DataAsync(ApiFactory.Api + "get-all-cooperate-tax-agents"), "taxAgentUtin").ToList();

            Assert.Contains(main.TaxAgentTin, mainList);
            Assert.DoesNotContain(otherMerchant.TaxAgentTin, mainList);
            Assert.DoesNotContain(branch.TaxAgentTin, mainList);
            Assert.Contains(main.TaxAgentTin, allList);
            Assert.Contains(otherMerchant.TaxAgentTin, allList);
            Assert.Contains(branch.TaxAgentTin, allList);
        }

        [Fact]
        public async Task BranchAgentsAreListed()
        {
            var branch = Agent("MERCHANT001", false);
            var main = Agent("MERCHANT001", true);
            await _factory.SeedAsync(branch, main);

            // Only the agent with IsParent false is expected in this list.
            var rows = Texts(await DataAsync(ApiFactory.Api + "get-branch-tax-agents"), "taxAgentUtin").ToList();

            Assert.Contains(branch.TaxAgentTin, rows);
            Assert.DoesNotContain(main.TaxAgentTin, rows);
        }

        [Fact]
        public async Task NoBranchAgentsIsReportedAsNotFound()
        {
            // The merchant setting is overridden for this client only, with a code that has no
            // agents. An empty branch list is then expected to come back as a 404, not as an empty
            // 200.
            var client = _factory.WithWebHostBuilder(b => b.UseSetting("AppSettings:MerchantCode", ApiFactory.Unique("M"))).CreateClient();

            var response = await client.GetAsync(ApiFactory.Api + "get-branch-tax-agents");

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public async Task InactiveAgentsAreListed()
        {
            var inactive = Agent("MERCHANT001", false, false);
            var active = Agent("MERCHANT001", false, true);
            await _factory.SeedAsync(inactive, active);

            // The test expects this list to hold the inactive agent and to leave out the active
            // one.
            var rows = Texts(await DataAsync(ApiFactory.Api + "self-get-all-tax-agents"), "taxAgentUtin").ToList();

            Assert.Contains(inactive.TaxAgentTin, rows);
            Assert.DoesNotContain(active.TaxAgentTin, rows);
        }

        [Fact]
        public async Task RegistrationRequestsAreListed()
        {
            var approved = new TaxAgentRegistrationRequest { TaxAgentTin = ApiFactory.Unique("R"), Status = "APPROVED", DateCreated = DateTime.Now, TaxAgentReferenceNumber = ApiFactory.Unique("TA"), OrganizationName = ApiFactory.Unique("Org") };
            // The pending request has no TIN yet, so it can only be picked out by its reference
            // number.
            var pending = new TaxAgentRegistrationRequest { TaxAgentTin = null, Status = "PENDING", DateCreated = DateTime.Now, TaxAgentReferenceNumber = ApiFactory.Unique("TA"), OrganizationName = ApiFactory.Unique("Org") };
            await _factory.SeedAsync(approved, pending);

            // Each list is searched for one row by its unique reference number. Single therefore
            // ignores rows seeded by other tests but still fails on duplicates.
            var registration = (await DataAsync(ApiFactory.Api + "self-get-all-tax-agents-registration")).EnumerateArray()
                .Single(x => x.GetProperty("taxAgentReferenceNumber").GetString() == pending.TaxAgentReferenceNumber);
            var fromRegistration = (await DataAsync(ApiFactory.Api + "self-get-all-tax-agents-from-registration")).EnumerateArray()
                .Single(x => x.GetProperty("taxAgentReferenceNumber").GetString() == approved.TaxAgentReferenceNumber);

            Assert.Equal(pending.OrganizationName, registration.GetProperty("organizationName").GetString());
            Assert.Equal("PENDING", registration.GetProperty("status").GetString());
            Assert.Equal(approved.OrganizationName, fromRegistration.GetProperty("organizationName").GetString());
            Assert.Equal(approved.TaxAgentTin, fromRegistration.GetProperty("taxAgentUtin").GetString());
        }

        [Fact]
        public async Task AgentsAndAdhocPayersOfAMerchantAreFetched()
        {
            var merchant = ApiFactory.Unique("M");
            var lga = new Lga { LgaName = ApiFactory.Unique("Lga"), StateId = 1 };
            // The Lga is seeded first so that its LgaId is set before the ad hoc payer refers to
            // it.
            await _factory.SeedAsync(lga);
            var agent = Agent(merchant, true);
            var adhoc = new AdhocReg { STIN = ApiFactory.Unique("S"), PayerName = "Adhoc Payer", MerchantCode = merchant, LgaId = lga.LgaId, StateId = 1 };
            await _factory.SeedAsync(agent, adhoc);

            // Rows are keyed by payerUtin. For the agent this is its TaxAgentTin, and for the ad
            // hoc payer it is its STIN; payerType tells the two kinds apart.
            var rows = (await ApiFactory.ReadJsonAsync(await _factory.CreateClient().GetAsync("/api/reg/agents/" + merchant))).GetProperty("data").EnumerateArray()
                .ToDictionary(x => x.GetProperty("payerUtin").GetString(), x => x.GetProperty("payerType").GetString());

            Assert.Equal("org", rows[agent.TaxAgentTin]);
            Assert.Equal("Adhoc", rows[adhoc.STIN]);
            // The count can be checked here because the merchant code is unique to this test.
            Assert.Equal(2, rows.Count);
        }

        [Fact]
        public async Task AgentsWithABlankMerchantCodeAreRefused()
        {
            // "%20" decodes to a single space, so the merchant code is blank and a 400 is
            // expected.
            var response = await _factory.CreateClient().GetAsync("/api/reg/agents/%20");

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public async Task AgentListKeepsToTheUsersRevenueOffices()
        {
            var merchant = ApiFactory.Unique("M");
            var inOffice = Agent(merchant, true);
            inOffice.RevenueOfficeId = 7;
            inOffice.RevenueOfficeName = "Office Seven";
            inOffice.TaxAgentReferenceNumber = ApiFactory.Unique("TA");
            var elsewhere = Agent(merchant, true);
            elsewhere.RevenueOfficeId = 8;
            // Three agents are seeded: one in office 7, one in office 8, and one with no office
            // set. Only the office-7 agent matches the user's RevenueOffices, so a single row is
            // expected.
            await _factory.SeedAsync(inOffice, elsewhere, Agent(merchant, true));
            var request = new HttpRequestMessage(HttpMethod.Get, "/api/reg/agentList");
            request.Headers.Add("Tss-Merchant", merchant);
            // The merchant comes from the Tss-Merchant header here. The user's offices come from
            // the JSON in Tss-SerUI.
            request.Headers.Add("Tss-SerUI", "{\"UserId\":1,\"RevenueOffices\":[7]}");

            var response = await _factory.CreateClient().SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var row = (await ApiFactory.ReadJsonAsync(response)).GetProperty("data").EnumerateArray().Single();
            Assert.Equal(7, row.GetProperty("revenueOfficeId").GetInt64());
            Assert.Equal("Office Seven", row.GetProperty("revenueOfficeName").GetString());
            // JsonElement property lookup is case-sensitive. These PascalCase names must match the
            // answer exactly, while revenueOfficeId and revenueOfficeName are camelCase.
            Assert.Equal(inOffice.TaxAgentReferenceNumber, row.GetProperty("TaxAgentReferenceNumber").GetString());
            Assert.Equal(inOffice.OrganizationName, row.GetProperty("TaxAgentName").GetString());
            Assert.Equal(inOffice.TaxAgentTin, row.GetProperty("TaxAgentUtin").GetString());
        }
    }
}
