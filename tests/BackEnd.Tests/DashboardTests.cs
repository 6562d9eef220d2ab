/*
 * Checks two dashboard routes that take only a tax agent reference and must follow it to the
 * agent's merchant code. SeedAgentAsync stores the agent together with an active payment account
 * under the same merchant code, whose Merchant carries the given revenue id, plus any rows a test
 * adds. The first test uses the status codes to show how far the lookup gets before an unreachable
 * SQL connection stops it. The second test checks that the uncompliant list subtracts the
 * merchant's high-net-worth payers.
 */
using System.Net;
using Application.Models;
using Domain.Entities;
using Domain.Entities.Assessment;
using Domain.Entities.TaxAgents;
using Microsoft.AspNetCore.TestHost;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Jobs 65 and 66: the agents' merchants DASHMERCH65 and DASHMERCH66 have high-net-worth payers
    /// in outside-records.json.
    /// </summary>
    public class DashboardTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;

        public DashboardTests(ApiFactory factory)
        {
            _factory = factory;
        }

        private async Task<string> SeedAgentAsync(string merchantCode, int agencyRevenueId, params object[] rows)
        {
            var agentRef = ApiFactory.Unique("TA");
            // The agent and the active payment account share the merchant code. The new Merchant's
            // AgencyRevenueId is the revenue the dashboard is meant to see for that merchant.
            await _factory.SeedAsync(rows.Append(new TaxAgent { TaxAgentReferenceNumber = agentRef, MerchantCode = merchantCode })
                .Append(new PaymentAccount { MerchantCode = merchantCode, IsActive = true, Merchant = new Merchant { AgencyRevenueId = agencyRevenueId } }).ToArray());
            return agentRef;
        }

        [Fact]
        public async Task DashboardCardGoesFromTheAgentsMerchantToTheDemandNoticeSql()
        {
            var agentRef = await SeedAgentAsync("DASHMERCH65", (int)RevenuesEnum.PAYE, new DemandNoticeDetail { EntityType = 1, CompliantIndentifier = "65000002" });
            // No SQL Server here: fail the PaymentSettlement connection within a second.
            var client = _factory.WithWebHostBuilder(b => b.UseSetting("AppSettings:PaymentSettlementConnection", "Server=127.0.0.1;Database=PaymentSettlement;Connect Timeout=1;TrustServerCertificate=True")).CreateClient();

            var unknown = await client.GetAsync(ApiFactory.Api + "employee-dashboard-stat?taxAgentRefNumber=" + ApiFactory.Unique("NONE"));
            var known = await client.GetAsync(ApiFactory.Api + "employee-dashboard-stat?taxAgentRefNumber=" + agentRef);

            // An unknown reference fails at the merchant lookup with a 404, before any SQL is
            // tried.
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            Assert.Equal("MerchantCode not found", (await ApiFactory.ReadJsonAsync(unknown)).GetProperty("message").GetString());
            // The known reference gets past the merchant lookup. The 500 body starting with
            // SqlException shows the request reached the demand notice query.
            Assert.Equal(HttpStatusCode.InternalServerError, known.StatusCode);
            Assert.StartsWith("Microsoft.Data.SqlClient.SqlException", await known.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task UncompliantTaxpayersAreTheMerchantsReturnsLessHighNetWorthPayers()
        {
            // A random RevenueTypeID keeps this revenue type apart from others in the shared
            // store.
            var revenueType = new RevenueType { RevenueTypeID = Random.Shared.Next(100000, 999999) };
            // Of the two assessments only 66000001 is expected back. The other payer is dropped as
            // one of DASHMERCH66's high-net-worth payers.
            var agentRef = await SeedAgentAsync("DASHMERCH66", revenueType.RevenueTypeID,
                new Assessment { MerchantCode = "DASHMERCH66", AgentUtin = "66000001", PayerName = "Late Filer", AssessmentRefNo = "AR-66-1", TotalAmount = 1000, BalBroughtForwards = 200, BalCarriedForwards = 800, RevenueType = revenueType },
                new Assessment { MerchantCode = "DASHMERCH66", AgentUtin = "66000002", PayerName = "High Earner", AssessmentRefNo = "AR-66-2", TotalAmount = 5000, RevenueType = revenueType });

            var response = await _factory.CreateClient().GetAsync(ApiFactory.Api + "get-uncompliant-taxpayers?requireTotalCount=true&taxAgentRefNumber=" + agentRef);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            // requireTotalCount=true makes totalCount part of the answer. Here it is 1 after the
            // filtering.
            Assert.Equal(1, json.GetProperty("totalCount").GetInt32());
            var payer = json.GetProperty("data")[0];
            // cumulativeTaxDue is TotalAmount 1000 and outstandingBalance is BalCarriedForwards
            // 800. BalBroughtForwards 200 appears in neither field.
            Assert.Equal(("66000001", "Late Filer", "AR-66-1", 1000m, 800m), (payer.GetProperty("payerUtin").GetString(), payer.GetProperty("payerName").GetString(), payer.GetProperty("assessmentRefNo").GetString(), payer.GetProperty("cumulativeTaxDue").GetDecimal(), payer.GetProperty("outstandingBalance").GetDecimal()));

            // A merchant for whom TaxSmart lists no high-net-worth payers keeps all its returns.
            var plainType = new RevenueType { RevenueTypeID = revenueType.RevenueTypeID + 1 };
            // The id is one above the first type so the two merchants' revenue types never
            // coincide.
            var plainRef = await SeedAgentAsync("DASHPLAIN66", plainType.RevenueTypeID,
                new Assessment { MerchantCode = "DASHPLAIN66", AgentUtin = "66000003", PayerName = "Plain Filer", AssessmentRefNo = "AR-66-3", TotalAmount = 300, RevenueType = plainType });
            var plain = await _factory.CreateClient().GetAsync(ApiFactory.Api + "get-uncompliant-taxpayers?taxAgentRefNumber=" + plainRef);
            Assert.Equal(HttpStatusCode.OK, plain.StatusCode);
            Assert.Equal("66000003", (await ApiFactory.ReadJsonAsync(plain)).GetProperty("data")[0].GetProperty("payerUtin").GetString());
        }
    }
}
