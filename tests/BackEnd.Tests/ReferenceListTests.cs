/*
 * Checks the reference-data list endpoints. Each test seeds a uniquely named row through the
 * shared `ApiFactory` and reads the list back through `ListAsync`. It then locates its row by that
 * name, or by the key assigned on seeding. Other tests' rows can appear in the same lists, so most
 * checks find a single row rather than comparing the whole list. The LGA and town tests use a
 * random parent id, which lets them compare the full filtered list.
 */
using System.Net;
using System.Text.Json;
using Domain.Entities;
using Xunit;

namespace BackEnd.Tests
{
    public class ReferenceListTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;

        public ReferenceListTests(ApiFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Asserts a 200 response and returns the elements of the `data` array.
        /// </summary>
        private async Task<List<JsonElement>> ListAsync(string path)
        {
            var response = await _factory.CreateClient().GetAsync(ApiFactory.Api + path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            return json.GetProperty("data").EnumerateArray().ToList();
        }

        private static IEnumerable<string> Texts(List<JsonElement> rows, string name)
        {
            // `ToString` gives a number's raw text as well as a string's value, so numeric fields
            // can be compared as text too.
            return rows.Select(x => x.GetProperty(name).ToString());
        }

        [Fact]
        public async Task PayerTypesAreListed()
        {
            // This list is fetched with a POST and no body.
            var response = await _factory.CreateClient().PostAsync(ApiFactory.Api + "get-payerTypes", null);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            var codes = json.GetProperty("data").EnumerateArray().Select(x => x.GetProperty("regTypeCode").GetString());
            // The sequence must match exactly in this order. It does not depend on seeded data.
            Assert.Equal(new[] { "DA", "PA", "PEN", "ST" }, codes);
        }

        [Fact]
        public async Task CountriesAreListed()
        {
            var country = new Country { CountryName = ApiFactory.Unique("Country"), CountryCode = "ZZ" };
            await _factory.SeedAsync(country);

            // The row is matched on the `CountryId` filled in when the country was seeded.
            var row = (await ListAsync("get-country-lists")).Single(x => x.GetProperty("countryId").GetInt32() == country.CountryId);

            Assert.Equal(country.CountryName, row.GetProperty("countryName").GetString());
        }

        [Fact]
        public async Task StatesAreListed()
        {
            var state = new State { StateName = ApiFactory.Unique("State"), CountryId = 1 };
            await _factory.SeedAsync(state);

            Assert.Contains(state.StateName, Texts(await ListAsync("get-state-lists"), "stateName"));
        }

        [Fact]
        public async Task LgasOfOneStateAreListed()
        {
            // A random id of at least 100000 is unlikely to collide with another test's state.
            // `stateId - 1` cannot underflow, and it gives a neighbouring state whose LGA must be
            // left out.
            var stateId = Random.Shared.Next(100000, int.MaxValue);
            var lga = new Lga { LgaName = ApiFactory.Unique("Lga"), StateId = stateId };
            await _factory.SeedAsync(lga, new Lga { LgaName = ApiFactory.Unique("Other"), StateId = stateId - 1 });

            // Exact equality proves the filter returns only the LGA of the requested state.
            Assert.Equal(new[] { lga.LgaName }, Texts(await ListAsync("get-lga-lists?stateId=" + stateId), "lgaName"));
        }

        [Fact]
        public async Task LgaListRefusesStateIdZero()
        {
            // A state id of zero is rejected with 400 rather than returning an empty list.
            var response = await _factory.CreateClient().GetAsync(ApiFactory.Api + "get-lga-lists?stateId=0");

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public async Task TownsOfOneLgaAreListed()
        {
            var lgaId = Random.Shared.Next(100000, int.MaxValue);
            // `TownID` is set by hand; the random `LgaId` keeps this town alone under its LGA.
            var town = new Town { TownID = 1, LgaId = lgaId, TownName = ApiFactory.Unique("Town") };
            await _factory.SeedAsync(town);

            Assert.Equal(new[] { town.TownName }, Texts(await ListAsync("get-town-lists?lgaId=" + lgaId), "townName"));
        }

        [Fact]
        public async Task BusinessTypesAreListed()
        {
            var type = new BusinessType { BusinessTypeName = ApiFactory.Unique("Type"), ApprovedSbbaBusiness = true };
            await _factory.SeedAsync(type);

            var row = (await ListAsync("get-businessType-lists")).Single(x => x.GetProperty("businessTypeName").GetString() == type.BusinessTypeName);
            // `ApprovedSbbaBusiness` is reported as `sbbaApproved`.
            Assert.True(row.GetProperty("sbbaApproved").GetBoolean());
        }

        [Fact]
        public async Task BusinessOwnershipsAreListed()
        {
            var ownership = new BusinessOwnship { BusinessOwnshipName = ApiFactory.Unique("Owner") };
            await _factory.SeedAsync(ownership);

            var row = (await ListAsync("get-businessOwnerShip-lists")).Single(x => x.GetProperty("businessOwnshipName").GetString() == ownership.BusinessOwnshipName);
            // The ownership's id is reported under the name `businessOwnshipCode`.
            Assert.Equal(ownership.BusinessOwnshipID, row.GetProperty("businessOwnshipCode").GetInt32());
        }

        [Fact]
        public async Task RevenueOfficesOfTheConfiguredMerchantAreListed()
        {
            var mine = new RevenueOffice { RevenueOfficeName = ApiFactory.Unique("Office"), MerchantCode = "MERCHANT001" };
            // The second office belongs to a unique merchant, so it must not appear in the list.
            var other = new RevenueOffice { RevenueOfficeName = ApiFactory.Unique("Office"), MerchantCode = ApiFactory.Unique("M") };
            await _factory.SeedAsync(mine, other);

            var rows = await ListAsync("get-revenueOffice-lists");

            var row = rows.Single(x => x.GetProperty("revenueOfficeName").GetString() == mine.RevenueOfficeName);
            // Offices of "MERCHANT001" are reported with merchant id 1.
            Assert.Equal(1, row.GetProperty("merchantId").GetInt32());
            Assert.DoesNotContain(other.RevenueOfficeName, Texts(rows, "revenueOfficeName"));
        }

        [Fact]
        public async Task GendersAreListed()
        {
            var gender = new Gender { GenderName = ApiFactory.Unique("Gender") };
            await _factory.SeedAsync(gender);

            // `Contains` is used because other genders may be listed.
            Assert.Contains(gender.GenderName, Texts(await ListAsync("get-gender-lists"), "genderName"));
        }

        [Fact]
        public async Task MaritalStatusesAreListed()
        {
            var status = new MaritalStatus { MaritalStatusType = ApiFactory.Unique("Status") };
            await _factory.SeedAsync(status);

            // The row is matched on the key assigned on seeding, and its type text must
            // round-trip.
            var row = (await ListAsync("get-maritalStatus-lists")).Single(x => x.GetProperty("maritalStatusId").GetInt32() == status.MaritalStatusId);
            Assert.Equal(status.MaritalStatusType, row.GetProperty("maritalStatusType").GetString());
        }
    }
}
