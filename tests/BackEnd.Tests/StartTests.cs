using System.Net;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace BackEnd.Tests
{
    public class StartTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public StartTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task UnknownPathAnswersNotFound()
        {
            var client = _factory.CreateClient();
            var response = await client.GetAsync("/no-such-path");
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
