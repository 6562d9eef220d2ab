/*
 * Calls EntityManagerAsync methods directly through the real application's service provider,
 * without going through HTTP. Each test first seeds rows with ApiFactory.SeedAsync. It then runs
 * one lambda through ManagerAsync, which resolves the manager in a fresh scope. The in-memory
 * store is shared across the whole run, so tests filter on a merchant code or reference made with
 * ApiFactory.Unique. Decoy rows under other merchants or types show that the query keeps to the
 * right ones.
 */
using Application.Interfaces;
using Application.Models;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Repositories;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Entity manager methods that no endpoint reaches, called through the real Program's services.
    /// </summary>
    public class AgentQueryTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;

        public AgentQueryTests(ApiFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Resolves IEntityManager in a new scope and casts it to EntityManagerAsync, so the cast
        /// throws if the container returns any other type. The scope is disposed once the awaited
        /// call returns, so each lambda materialises its result with ToList or Single before
        /// leaving.
        /// </summary>
        private async Task<T> ManagerAsync<T>(Func<EntityManagerAsync, Task<T>> call)
        {
            using var scope = _factory.Services.CreateScope();
            // The accessor is given an empty context before resolution because, outside a request,
            // IHttpContextAccessor.HttpContext is null for any service that reads it.
            scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext();
            return await call((EntityManagerAsync)scope.ServiceProvider.GetRequiredService<IEntityManager>());
        }

        private static TaxAgent Agent(string merchant, int day)
        {
            // Reference and TIN are unique per agent. The day becomes the creation date in January
            // 2024, so the day number alone sets date order.
            return new TaxAgent { TaxAgentReferenceNumber = ApiFactory.Unique("TAR"), TaxAgentTin = ApiFactory.Unique("A"), MerchantCode = merchant, Datecreated = new DateTime(2024, 1, day) };
        }

        [Fact]
        public async Task TaxAgentListKeepsToTheMerchantInDateOrderOnePageAtATime()
        {
            var merchant = ApiFactory.Unique("M");
            // Seeded in the order second, third, first, so the expected order can only come from
            // sorting on Datecreated. The fourth agent has another merchant and must not appear on
            // any page.
            TaxAgent second = Agent(merchant, 2), third = Agent(merchant, 3), first = Agent(merchant, 1);
            await _factory.SeedAsync(second, third, first, Agent(ApiFactory.Unique("M"), 1));

            // Page 1 with size 2 should hold days 1 and 2. Page 2 holds only day 3, because three
            // agents match and the last page is partial.
            var pages = await ManagerAsync(async m => new[]
            {
                (await m.GetTaxAgentListAsync(merchant, 1, 2)).Data.Select(x => x.TaxAgentReferenceNumber).ToList(),
                (await m.GetTaxAgentListAsync(merchant, 2, 2)).Data.Select(x => x.TaxAgentReferenceNumber).ToList()
            });

            Assert.Equal(new[] { first.TaxAgentReferenceNumber, second.TaxAgentReferenceNumber }, pages[0]);
            Assert.Equal(new[] { third.TaxAgentReferenceNumber }, pages[1]);
        }

        [Fact]
        public async Task TaxAgentListCarriesTheAgentsOwnBusinessType()
        {
            var businessClass = new BusinessTypeClass { BusinessClassName = "Trade" };
            await _factory.SeedAsync(businessClass);
            // A sibling type in the same class is added so the row must resolve the agent's own
            // BusinessTypeId rather than any type under that class.
            BusinessType sibling = new() { BusinessTypeName = "Retail", BusinessClassId = businessClass.BusinessClassId }, own = new() { BusinessTypeName = "Wholesale", BusinessClassId = businessClass.BusinessClassId };
            await _factory.SeedAsync(sibling, own);
            var agent = Agent(ApiFactory.Unique("M"), 1);
            // The business type ids exist only after the previous seed has saved, so this
            // assignment has to follow it.
            agent.BusinessTypeId = own.BusinessTypeId;
            await _factory.SeedAsync(agent);

            var row = await ManagerAsync(async m => (await m.GetTaxAgentListAsync(agent.MerchantCode)).Data.Single());

            Assert.Equal(own.BusinessTypeId, row.BusinessType.BusinessTypeId);
            Assert.Equal("Wholesale", row.BusinessType.BusinessTypeName);
        }

        [Fact]
        public async Task EachPayerCarriesItsOwnTypeOfCustomer()
        {
            var merchant = ApiFactory.Unique("M");
            // Two customer types share the merchant. The payer points at school only, so
            // TypeOfCustomer must follow TaxPayerTypeID, with shop as the decoy.
            TaxAgentType shop = new() { TaxAgentTypeName = "Shop", MerchantCode = merchant }, school = new() { TaxAgentTypeName = "School", MerchantCode = merchant };
            await _factory.SeedAsync(shop, school);
            await _factory.SeedAsync(new Taxpayer { TaxPayerReferenceNumber = ApiFactory.Unique("TPR"), Utin = ApiFactory.Unique("U"), AgencyMerchantCode = merchant, TaxPayerTypeID = school.TaxAgentTypeId });

            var rows = await ManagerAsync(async m => (await m.GetTaxAgentQueryResultsOptimizedAsync(merchant, default)).Data.ToList());

            Assert.Equal("School", Assert.Single(rows).TypeOfCustomer);
        }

        [Fact]
        public async Task AgentIsCreatedWithoutAContactEmail()
        {
            // The request sets no contact email field, and the test still expects StatusId 1 back.
            var request = new CorporatePayerRequest { PayerId = ApiFactory.Unique("CA"), CompanyName = ApiFactory.Unique("Org"), CompanyAddress = "1 Marina", ContactPhoneNo = "08030000000", ContactName = "Ada Obi", Designation = "Clerk" };

            var result = await ManagerAsync(m => m.CreateAgent(request, default));

            Assert.Equal(1, result.StatusId);
        }
    }
}
