/*
 * Integration tests that call the registration API through a client from the shared ApiFactory and
 * check both the JSON answer and the rows stored afterwards. Each test first seeds its own agents,
 * payers or audit rows with SeedAsync, then posts a request, then reads the database back through
 * a fresh DI scope. The areas covered are marking agents and payers as downloaded, mapping and
 * unmapping branch agents with their audit trail, looking up payer and agent records by FENROTOR
 * TIN, and removing employees from a company. xUnit gives every test in the class the same
 * ApiFactory instance through IClassFixture, so tests build their keys with ApiFactory.Unique and
 * look rows up by those keys instead of counting whole tables.
 */
using System.Net;
using System.Net.Http.Json;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BackEnd.Tests
{
    public class AgentAdministrationTests : IClassFixture<ApiFactory>
    {
        /// <summary>
        /// Every seeded payer and agent carries this merchant code, so any endpoint that filters by
        /// merchant sees them.
        /// </summary>
        private const string Merchant = "MERCHANT001";
        private readonly ApiFactory _factory;

        public AgentAdministrationTests(ApiFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Opens its own DI scope for each read and disposes it once the query has finished.
        /// Assertions therefore run against what the request stored, not against the objects the
        /// test seeded.
        /// </summary>
        private async Task<T> ReadBackAsync<T>(Func<ApplicationDbContext, Task<T>> read)
        {
            using var scope = _factory.Services.CreateScope();
            return await read(scope.ServiceProvider.GetRequiredService<ApplicationDbContext>());
        }

        /// <summary>
        /// The fixed names and phone number let assertions compare known values. fenrotor and
        /// agentRef stay null unless a test needs the payer found by FENROTOR TIN or linked to an
        /// agent.
        /// </summary>
        private static Taxpayer Payer(string utin, string fenrotor = null, string agentRef = null)
        {
            return new Taxpayer
            {
                TaxPayerReferenceNumber = ApiFactory.Unique("TPR"),
                PayerUtin = utin,
                FENROTORTin = fenrotor,
                MerchantCode = Merchant,
                TaxAgentReferenceNumber = agentRef,
                FirstName = "Ada",
                Surname = "Obi",
                PhoneNo = "08030000000"
            };
        }

        /// <summary>
        /// TaxAgentTin and FENROTORTin get the same value, so endpoints keyed on either one find
        /// this agent. The corporate name is derived from the TIN, which lets
        /// AgentRecordIsFoundByFenrotorTin predict it.
        /// </summary>
        private static TaxAgent Agent(string tin, bool isParent = false, string parentTin = null)
        {
            return new TaxAgent
            {
                TaxAgentReferenceNumber = ApiFactory.Unique("TAR"),
                TaxAgentTin = tin,
                FENROTORTin = tin,
                CorporateName = "Acme " + tin,
                MerchantCode = Merchant,
                IsParent = isParent,
                ParentTaxAgentTin = parentTin
            };
        }

        [Fact]
        public async Task TaxAgentsAreMarkedDownloaded()
        {
            var tin = ApiFactory.Unique("AT");
            await _factory.SeedAsync(Agent(tin));

            // The body is an array, and the answer carries one status entry per element.
            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "update-all-tax-agent-downloadeded", new[] { new { taxAgentTIN = tin } });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // statusId 1 marks success, and referenceNumber echoes the TIN that was sent. The
            // stored IsDownloadedToPdms flag is then checked separately.
            var status = (await ApiFactory.ReadJsonAsync(response)).GetProperty("data").GetProperty("statusDetails")[0];
            Assert.Equal(1, status.GetProperty("statusId").GetInt32());
            Assert.Equal(tin, status.GetProperty("referenceNumber").GetString());
            Assert.True(await ReadBackAsync(c => c.TaxAgents.Where(x => x.TaxAgentTin == tin).Select(x => x.IsDownloadedToPdms).SingleAsync()));
        }

        [Fact]
        public async Task UnknownTinIsReportedNotFound()
        {
            var tin = ApiFactory.Unique("NONE");

            // A TIN that was never seeded turns the whole response into a 404 with succeeded
            // false. The per-item status still comes back, with statusId -1 and the not-found
            // message.
            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "update-all-tax-agent-downloadeded", new[] { new { taxAgentTIN = tin } });

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.False(json.GetProperty("succeeded").GetBoolean());
            var status = json.GetProperty("data").GetProperty("statusDetails")[0];
            Assert.Equal(-1, status.GetProperty("statusId").GetInt32());
            Assert.Equal("Tax Agent Reference No. Not Found.", status.GetProperty("statusMessage").GetString());
        }

        [Fact]
        public async Task TaxPayersAreMarkedDownloaded()
        {
            var utin = ApiFactory.Unique("PU");
            await _factory.SeedAsync(Payer(utin));

            // Payers are matched on PayerUtin, which is sent in the taxPayerTIN field.
            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "update-all-tax-payer-downloadeded", new[] { new { taxPayerTIN = utin } });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var status = (await ApiFactory.ReadJsonAsync(response)).GetProperty("data").GetProperty("statusDetails")[0];
            Assert.Equal(1, status.GetProperty("statusId").GetInt32());
            Assert.Equal(utin, status.GetProperty("referenceNumber").GetString());
            Assert.True(await ReadBackAsync(c => c.Taxpayers.Where(x => x.PayerUtin == utin).Select(x => x.IsDownloadedToPDMS).SingleAsync()));
        }

        [Fact]
        public async Task BranchIsMappedToMainAgent()
        {
            string main = ApiFactory.Unique("MA"), branch = ApiFactory.Unique("BR");
            await _factory.SeedAsync(Agent(main, isParent: true), Agent(branch));

            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "tax-agent-mapping", new[] { new { mainTaxAgentTIN = main, branchTaxAgentTIN = branch, createdBy = "admin" } });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Successful!", (await ApiFactory.ReadJsonAsync(response)).GetProperty("data").GetString());
            // A successful mapping stores the main TIN as the branch's ParentTaxAgentTin. It also
            // adds an audit row whose MappedBy is taken from createdBy; SingleAsync fails if more
            // than one audit row was written.
            Assert.Equal(main, await ReadBackAsync(c => c.TaxAgents.Where(x => x.TaxAgentTin == branch).Select(x => x.ParentTaxAgentTin).SingleAsync()));
            var audit = await ReadBackAsync(c => c.TaxAgentMappingAudit.SingleAsync(x => x.BranchTaxAgentUtin == branch));
            Assert.Equal(main, audit.MainTaxagentUtin);
            Assert.Equal("admin", audit.MappedBy);
        }

        [Fact]
        public async Task BranchAlreadyMappedWritesNothing()
        {
            string main = ApiFactory.Unique("MA"), branch = ApiFactory.Unique("BR");
            // The branch is seeded as already mapped, with an audit row marked "earlier". The call
            // still answers "Successful!", but exactly one audit row with the earlier MappedBy
            // must remain, so nothing is added or overwritten.
            await _factory.SeedAsync(Agent(main, isParent: true), Agent(branch, parentTin: main),
                new TaxAgentMappingAudit { MainTaxagentUtin = main, BranchTaxAgentUtin = branch, MappedBy = "earlier" });

            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "tax-agent-mapping", new[] { new { mainTaxAgentTIN = main, branchTaxAgentTIN = branch, createdBy = "admin" } });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Successful!", (await ApiFactory.ReadJsonAsync(response)).GetProperty("data").GetString());
            var audits = await ReadBackAsync(c => c.TaxAgentMappingAudit.Where(x => x.BranchTaxAgentUtin == branch).ToListAsync());
            Assert.Equal("earlier", Assert.Single(audits).MappedBy);
        }

        [Fact]
        public async Task BranchIsUnmapped()
        {
            string main = ApiFactory.Unique("MA"), branch = ApiFactory.Unique("BR");
            await _factory.SeedAsync(Agent(main, isParent: true), Agent(branch, parentTin: main),
                new TaxAgentMappingAudit { MainTaxagentUtin = main, BranchTaxAgentUtin = branch, MappedBy = "admin" });

            // Unlike the other endpoints, this one takes a bare array of branch TINs rather than
            // objects.
            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "unMap-branch-tax-agent", new[] { branch });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Agent Unmapped Successfully!", (await ApiFactory.ReadJsonAsync(response)).GetProperty("data").GetString());
            // Unmapping clears the parent TIN. The audit row is not removed; it is kept, flagged
            // IsDeleted and given Type "UnMapped".
            Assert.Null(await ReadBackAsync(c => c.TaxAgents.Where(x => x.TaxAgentTin == branch).Select(x => x.ParentTaxAgentTin).SingleAsync()));
            var audit = await ReadBackAsync(c => c.TaxAgentMappingAudit.SingleAsync(x => x.BranchTaxAgentUtin == branch));
            Assert.True(audit.IsDeleted);
            Assert.Equal("UnMapped", audit.Type);
        }

        [Fact]
        public async Task BranchNotYetMappedIsNotUnmapped()
        {
            var branch = ApiFactory.Unique("BR");
            // The branch has a parent TIN but no mapping audit row. The test expects a 404 for
            // this case and expects ParentTaxAgentTin to stay "KEEP", untouched.
            await _factory.SeedAsync(Agent(branch, parentTin: "KEEP"));

            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "unMap-branch-tax-agent", new[] { branch });

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.False(json.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Branch Tax agent Tin - " + branch + " not yet mapped!", json.GetProperty("data").GetString());
            Assert.Equal("KEEP", await ReadBackAsync(c => c.TaxAgents.Where(x => x.TaxAgentTin == branch).Select(x => x.ParentTaxAgentTin).SingleAsync()));
        }

        [Fact]
        public async Task UnknownBranchBesideMappedOneFailsTheUnmapping()
        {
            string main = ApiFactory.Unique("MA"), branch = ApiFactory.Unique("BR"), unknown = ApiFactory.Unique("NONE");
            await _factory.SeedAsync(Agent(main, isParent: true), Agent(branch, parentTin: main),
                new TaxAgentMappingAudit { MainTaxagentUtin = main, BranchTaxAgentUtin = branch, MappedBy = "admin" });

            // The known branch comes before the unknown TIN in the array. The response is a 404
            // that names only the unknown TIN.
            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "unMap-branch-tax-agent", new[] { branch, unknown });

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            Assert.Equal("Invalid branch Tax agent Tin - " + unknown + "!", (await ApiFactory.ReadJsonAsync(response)).GetProperty("data").GetString());
            // Even though the call fails, the test expects the earlier, valid branch to have been
            // unmapped, with no rollback.
            Assert.Null(await ReadBackAsync(c => c.TaxAgents.Where(x => x.TaxAgentTin == branch).Select(x => x.ParentTaxAgentTin).SingleAsync()));
        }

        [Fact]
        public async Task PayerRecordIsFoundByFenrotorTin()
        {
            var fenrotor = ApiFactory.Unique("F");
            await _factory.SeedAsync(Payer(ApiFactory.Unique("PU"), fenrotor));

            // This request sends a single object rather than an array. The answer's firstName and
            // surname come from the fixed values set by Payer.
            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "self-search-payer-record", new { fenrotorTin = fenrotor });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.True(json.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Ada", json.GetProperty("data").GetProperty("firstName").GetString());
            Assert.Equal("Obi", json.GetProperty("data").GetProperty("surname").GetString());
        }

        [Fact]
        public async Task AgentRecordIsFoundByFenrotorTin()
        {
            var tin = ApiFactory.Unique("AF");
            await _factory.SeedAsync(Agent(tin));

            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "self-search-Agent-record", new { fenrotorTin = tin });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var data = (await ApiFactory.ReadJsonAsync(response)).GetProperty("data");
            Assert.Equal(tin, data.GetProperty("taxAgentUtin").GetString());
            Assert.Equal("Acme " + tin, data.GetProperty("corporateName").GetString());
            // flag is compared as the string "1", not as a number.
            Assert.Equal("1", data.GetProperty("flag").GetString());
        }

        [Fact]
        public async Task CompanyEmployeeIsRemoved()
        {
            var utin = ApiFactory.Unique("PU");
            await _factory.SeedAsync(Payer(utin, agentRef: "AGENTREF"));

            // The payer is linked to "AGENTREF" when seeded, and removal names the same agent
            // reference.
            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "self-remove-company-employee", new { registerPayerUtin = utin, taxAgentReferenceNumber = "AGENTREF", reasonForRemoval = "resigned" });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Transaction Successful.", (await ApiFactory.ReadJsonAsync(response)).GetProperty("message").GetString());
            // Removal clears the payer's agent link and writes a delisting record holding the
            // agent reference and the reason, both compared in one tuple.
            Assert.Null(await ReadBackAsync(c => c.Taxpayers.Where(x => x.PayerUtin == utin).Select(x => x.TaxAgentReferenceNumber).SingleAsync()));
            var delisted = await ReadBackAsync(c => c.DelistedEmployeeRecords.SingleAsync(x => x.PayerUtin == utin));
            Assert.Equal(("AGENTREF", "resigned"), (delisted.DelistedByAgentRefNumber, delisted.ReasonForDelisting));
        }

        [Fact]
        public async Task RegisteredStaffAreListedFromTheirTaxpayerRecords()
        {
            string agent = ApiFactory.Unique("AU"), fenrotor = ApiFactory.Unique("F");
            var lga = new Lga { LgaCode = ApiFactory.Unique("L"), LgaName = "Ikeja" };
            // The Lga is seeded in its own call before the payer, so the LgaId read on the next
            // lines is the one set by that seeding.
            await _factory.SeedAsync(lga);
            var payer = Payer(ApiFactory.Unique("PU"), fenrotor);
            payer.LgaId = lga.LgaId;
            // The merger row ties the agent UTIN to the payer's FENROTOR TIN. The staff list is
            // expected to reach the payer through that link.
            await _factory.SeedAsync(payer, new TaxAgentMergerEntity { TaxAgentUtin = agent, FENROTOR = fenrotor });

            var response = await _factory.CreateClient().GetAsync(ApiFactory.Api + "self-get-registered-staff?taxAgentUtin=" + agent);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var staff = Assert.Single((await ApiFactory.ReadJsonAsync(response)).GetProperty("data").EnumerateArray());
            Assert.Equal(fenrotor, staff.GetProperty("payerTIN").GetString());
            Assert.Equal("Ada", staff.GetProperty("firstName").GetString());
            // The LGA name comes through the payer's LgaId, so the seeded "Ikeja" shows up on the
            // staff row.
            Assert.Equal("Ikeja", staff.GetProperty("companyLocalGovernmentOfOperation").GetString());
            Assert.Equal(payer.TaxPayerReferenceNumber, staff.GetProperty("taxPayerReferenceNumber").GetString());
        }

        [Fact]
        public async Task EmployeeExitsCompany()
        {
            var utin = ApiFactory.Unique("PU");
            await _factory.SeedAsync(Payer(utin, agentRef: "AGENTREF"));
            // The full route is given here instead of ApiFactory.Api. The two values travel as
            // request headers, each wrapped in double quotes, rather than in a body.
            var request = new HttpRequestMessage(HttpMethod.Post, "/api/reg/processEmployeeCompanyExits");
            request.Headers.Add("registerPayerUtin", "\"" + utin + "\"");
            request.Headers.Add("registerTaxAgentRefNo", "\"AGENTREF\"");

            var response = await _factory.CreateClient().SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            // This answer has statusId and statusMessage at the top level, with no data wrapper
            // around them.
            Assert.Equal(1, json.GetProperty("statusId").GetInt32());
            Assert.Equal("Transaction Successful.", json.GetProperty("statusMessage").GetString());
            Assert.Null(await ReadBackAsync(c => c.Taxpayers.Where(x => x.PayerUtin == utin).Select(x => x.TaxAgentReferenceNumber).SingleAsync()));
        }
    }
}
