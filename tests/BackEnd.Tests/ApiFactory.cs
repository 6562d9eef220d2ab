using System.Net.Http.Json;
using System.Text.Json;
using Infrastructure.Persistence.Contexts;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests
{
    /// <summary>
    /// The real Program on the in-memory store, with its mail and outside services pointed at
    /// <see cref="OutsideHosts"/>. The store is shared by every factory in the test run, so each
    /// test puts in rows with values of its own.
    /// </summary>
    public class ApiFactory : WebApplicationFactory<Program>
    {
        public const string Api = "/api/v1/PayerRegistration/";

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("UseInMemoryDatabase", "true");
            builder.UseSetting("MailSettings:Port", OutsideHosts.Smtp.Configuration.Port.ToString());
            builder.UseSetting("AppSettings:FENROTORPortalUrl", OutsideHosts.ServicesUrl);
            builder.UseSetting("AppSettings:UtinValidationBaseUrl", OutsideHosts.ServicesUrl);
            builder.UseSetting("AppSettings:TaxSmartServiceBaseURL", OutsideHosts.ServicesUrl);
        }

        public async Task SeedAsync(params object[] rows)
        {
            using var scope = Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            context.AddRange(rows);
            await context.SaveChangeAsync();
        }

        public static async Task<JsonElement> ReadJsonAsync(HttpResponseMessage response)
        {
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N")[..10];
        }
    }
}
