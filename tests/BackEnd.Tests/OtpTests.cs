/*
 * Drives the one-time-code flow end to end through the test client. A code is requested for a
 * fresh address, and the six-digit value is read back from the SMTP sink's mail. That code is then
 * either submitted to the tax-ID update or checked against the stored row. Helpers open their own
 * service scopes to read or age the `OtpCode` rows, so each check sees what the database holds.
 * The tests share one `ApiFactory` and one `HttpClient`. Every test uses a unique address so that
 * mail counts and rows belong to it alone.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.RegularExpressions;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using Xunit;

namespace BackEnd.Tests
{
    public class OtpTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;
        private readonly HttpClient _client;

        public OtpTests(ApiFactory factory)
        {
            _factory = factory;
            // One client serves all tests in the class; cookies or headers set on it would carry
            // over between tests.
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task SendOtpMailsTheCodeAndStoresOnlyItsHash()
        {
            // A unique address keeps the sink's mail list and the `OtpCode` rows for it free of
            // other tests' entries, so `MailedOtpAsync(email, 1)` and `Assert.Single` can rely on
            // counts.
            var email = ApiFactory.Unique("otp") + "@wt8.example";

            // The body is the bare address serialised as a JSON string, not an object.
            var response = await _client.PostAsJsonAsync(ApiFactory.Api + "send-otp", email);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.True(json.GetProperty("succeeded").GetBoolean());
            Assert.Equal("OTP sent successfully.", json.GetProperty("data").GetString());
            var otp = await MailedOtpAsync(email, 1);
            var row = Assert.Single(await OtpRowsAsync(email));
            // The row must hold `OtpHelper.Hash` of the mailed code rather than the code itself,
            // so equality here proves the plain code is not what is stored.
            Assert.Equal(OtpHelper.Hash(otp), row.CodeHash);
            Assert.False(row.IsUsed);
            // The code lives about 300 seconds from creation; the one-second slack on each side
            // absorbs rounding between the two timestamps.
            Assert.InRange((row.ExpiresAt - row.CreatedAt).TotalSeconds, 299, 301);
        }

        [Fact]
        public async Task UpdateTaxIdWithMailedOtpWritesTinEmailAndPhone()
        {
            var email = ApiFactory.Unique("tin") + "@wt8.example";
            var payer = new Taxpayer { TaxPayerReferenceNumber = ApiFactory.Unique("TP"), PayerUtin = ApiFactory.Unique("U"), FirstName = "Kelechi", Surname = "Wt8Update", MerchantCode = "MERCHANT001" };
            await _factory.SeedAsync(payer);
            // Passing 1 waits for the first mail to this address.
            var otp = await SendOtpAsync(email, 1);

            var response = await UpdateTaxIdAsync(payer.TaxPayerReferenceNumber, "8100000081", email, otp);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.True(json.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Tax ID updated successfully.", json.GetProperty("message").GetString());
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            var stored = await context.Taxpayers.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber);
            // Both the TIN and the address given in the request land on the seeded taxpayer.
            Assert.Equal(("8100000081", email), (stored.FENROTORTin, stored.Email));
            // The fixed phone number sent by `UpdateTaxIdAsync` is written to the taxpayer's
            // `Telephones` row as `PhoneNo1`.
            Assert.Equal("08081000081", (await context.Telephones.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber)).PhoneNo1);
            // A successful update consumes the code.
            Assert.True((await context.OtpCodes.SingleAsync(x => x.Email == email)).IsUsed);
        }

        [Fact]
        public async Task UpdateTaxIdTakesTheRegisterNamesOnANameDifference()
        {
            var email = ApiFactory.Unique("ren") + "@wt8.example";
            var payer = new Taxpayer { TaxPayerReferenceNumber = ApiFactory.Unique("TP"), PayerUtin = ApiFactory.Unique("U"), FirstName = "Chidi", Surname = "Wt8Renamed", MerchantCode = "MERCHANT001" };
            await _factory.SeedAsync(payer);
            var otp = await SendOtpAsync(email, 1);

            var response = await UpdateTaxIdAsync(payer.TaxPayerReferenceNumber, "8100000085", email, otp);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            using var scope = _factory.Services.CreateScope();
            var stored = await scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Taxpayers.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber);
            // `OtherName` was not seeded, so "Obinna" can only come from the lookup made for TIN
            // 8100000085. The seeded first name and surname are kept.
            Assert.Equal(("Chidi", "Obinna", "Wt8Renamed", "8100000085"), (stored.FirstName, stored.OtherName, stored.Surname, stored.FENROTORTin));
        }

        [Fact]
        public async Task ExpiredOtpIsRefused()
        {
            var email = ApiFactory.Unique("exp") + "@wt8.example";
            var otp = await SendOtpAsync(email, 1);
            // Shifting both times back five minutes puts `ExpiresAt` at the original creation
            // moment, which is already past.
            await ShiftOtpTimesAsync(email, TimeSpan.FromMinutes(-5));

            // The reference number matches no seeded taxpayer; the expected message still names
            // the code as the reason for refusal.
            var response = await UpdateTaxIdAsync(ApiFactory.Unique("TP"), "8100000081", email, otp);

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("Invalid otp provided.", (await ApiFactory.ReadJsonAsync(response)).GetProperty("message").GetString());
            // A refused expired code is not marked used.
            Assert.False(Assert.Single(await OtpRowsAsync(email)).IsUsed);
        }

        [Fact]
        public async Task OtpIsLockedAfterThreeWrongTries()
        {
            var email = ApiFactory.Unique("try") + "@wt8.example";
            var otp = await SendOtpAsync(email, 1);
            // Adding one modulo 1,000,000 always gives a different six-digit code. For example,
            // "999999" becomes "000000" and "012345" becomes "012346".
            var wrong = ((int.Parse(otp) + 1) % 1000000).ToString("D6");

            for (var i = 0; i < 3; i++)
            {
                var refused = await UpdateTaxIdAsync(ApiFactory.Unique("TP"), "8100000081", email, wrong);
                Assert.Equal("Invalid otp provided.", (await ApiFactory.ReadJsonAsync(refused)).GetProperty("message").GetString());
            }
            // After three wrong tries even the correct code is refused.
            var response = await UpdateTaxIdAsync(ApiFactory.Unique("TP"), "8100000081", email, otp);

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var row = Assert.Single(await OtpRowsAsync(email));
            // The fourth, correct try leaves the count at 3 and the code unused.
            Assert.Equal((3, false), (row.AttemptCount, row.IsUsed));
        }

        [Fact]
        public async Task OtpTryThatReadTheCountBeforeThreeWrongTriesWereSavedIsNotChecked()
        {
            var email = ApiFactory.Unique("race") + "@wt8.example";
            var otp = await SendOtpAsync(email, 1);
            var wrong = ((int.Parse(otp) + 1) % 1000000).ToString("D6");
            using var scope = _factory.Services.CreateScope();
            // The row is loaded into this scope's context before any wrong try, so an
            // `IOtpService` resolved from the same scope works from the stale attempt count of
            // zero.
            await scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().OtpCodes.SingleAsync(x => x.Email == email);

            for (var i = 0; i < 3; i++)
            {
                await UpdateTaxIdAsync(ApiFactory.Unique("TP"), "8100000081", email, wrong);
            }

            // Saving from the stale count must fail with a concurrency exception rather than
            // accepting the correct code.
            await Assert.ThrowsAsync<DbUpdateConcurrencyException>(() => scope.ServiceProvider.GetRequiredService<Application.Interfaces.IOtpService>().VerifyOtpAsync(email, otp));
            var row = Assert.Single(await OtpRowsAsync(email));
            Assert.Equal((3, false), (row.AttemptCount, row.IsUsed));
        }

        [Fact]
        public async Task FourthOtpWithinTenMinutesIsRefused()
        {
            var email = ApiFactory.Unique("rate") + "@wt8.example";
            // Each send waits for the i-th mail to this address before the next request.
            for (var i = 1; i <= 3; i++)
            {
                await SendOtpAsync(email, i);
            }

            // A fourth request within the window is refused.
            var refused = await _client.PostAsJsonAsync(ApiFactory.Api + "send-otp", email);
            // Moving every row back ten minutes takes the earlier requests out of the rate window,
            // so the next request is allowed.
            await ShiftOtpTimesAsync(email, TimeSpan.FromMinutes(-10));
            var later = await _client.PostAsJsonAsync(ApiFactory.Api + "send-otp", email);

            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            // The refusal is a plain-text body, not the JSON envelope the other endpoints return.
            Assert.Equal("Too many OTP requests. Try again later.", await refused.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.OK, later.StatusCode);
            // Of all rows for the address, exactly one is still unused.
            Assert.Single(await OtpRowsAsync(email), x => !x.IsUsed);
        }

        /// <summary>
        /// `count` is how many mails to this address are expected so far; the code is read from
        /// that mail.
        /// </summary>
        private async Task<string> SendOtpAsync(string email, int count)
        {
            var response = await _client.PostAsJsonAsync(ApiFactory.Api + "send-otp", email);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await MailedOtpAsync(email, count);
        }

        private Task<HttpResponseMessage> UpdateTaxIdAsync(string reference, string tin, string email, string otp)
        {
            // The phone number is fixed at "08081000081" for every call.
            return _client.PostAsJsonAsync(ApiFactory.Api + "update-tax-payer-Tax-ID", new { taxPayerReferenceNo = reference, fenrotorTin = tin, email, phoneNumber = "08081000081", otp });
        }

        /// <summary>
        /// The code in the count-th mail the sink has received for the address.
        /// </summary>
        private static async Task<string> MailedOtpAsync(string email, int count)
        {
            // Polls every 20 ms for up to 100 rounds (about two seconds) until enough mails
            // arrive. If they do not, the index on the next line is out of range and the test
            // fails there.
            for (var i = 0; i < 100 && OutsideHosts.MailsTo(email).Count < count; i++)
            {
                await Task.Delay(20);
            }
            var mail = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(OutsideHosts.MailsTo(email)[count - 1].Data)));
            // Takes the six digits inside the `h2` heading of the HTML body; with no match the
            // result is an empty string.
            return Regex.Match(mail.HtmlBody, @"<h2>(\d{6})</h2>").Groups[1].Value;
        }

        private async Task<List<OtpCode>> OtpRowsAsync(string email)
        {
            // A fresh scope reads current database values rather than entities tracked by another
            // context.
            using var scope = _factory.Services.CreateScope();
            return await scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().OtpCodes.Where(x => x.Email == email).ToListAsync();
        }

        /// <summary>
        /// Moves the address's codes back in time, as if that much time had passed.
        /// </summary>
        private async Task ShiftOtpTimesAsync(string email, TimeSpan by)
        {
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            foreach (var row in await context.OtpCodes.Where(x => x.Email == email).ToListAsync())
            {
                // Both timestamps move together, so the code's lifetime stays the same while its
                // window moves.
                row.CreatedAt += by;
                row.ExpiresAt += by;
            }
            await context.SaveChangeAsync();
        }
    }
}
