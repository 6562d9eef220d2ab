using System.Net;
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

        [Fact]
        public async Task PayerTypesAreListed()
        {
            var response = await _factory.CreateClient().PostAsync(ApiFactory.Api + "get-payerTypes", null);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            var codes = json.GetProperty("data").EnumerateArray().Select(x => x.GetProperty("regTypeCode").GetString());
            Assert.Equal(new[] { "DA", "PA", "PEN", "ST" }, codes);
        }
    }
}
