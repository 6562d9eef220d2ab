/*
 * Drives individual payer flows through the real endpoints. A pending TaxPayerTemp is created,
 * approved or disapproved into a Taxpayer with address and phone rows. Payer id requests, STIN
 * mail, and payer details updates with email verification are also covered. Pending and Payer
 * build rows with unique emails and UTINs so the shared store keeps tests apart. MailBodyAsync
 * polls OutsideHosts until a mail to the address arrives. MailedVerificationLinkAsync chains seed,
 * update and mail parsing to get the link value the verify tests post back.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using Xunit;

namespace BackEnd.Tests
{
    public class IndividualRegistrationTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;
        private readonly HttpClient _client;

        public IndividualRegistrationTests(ApiFactory factory)
        {
            _factory = factory;
            // xUnit makes a new instance per test, so each test gets its own client from the
            // shared factory.
            _client = factory.CreateClient();
        }

        [Theory]
        [InlineData("create-tax-payer-individual")]
        [InlineData("create-tax-payer-individual-with-TIN")]
        public async Task PendingRecordBecomesATaxpayer(string route)
        {
            var pending = Pending("Bola", "Wt8Create", ApiFactory.Unique("T"));
            await _factory.SeedAsync(pending);
            var utin = ApiFactory.Unique("U");

            // Both routes find the pending record by contactEmail. Its fenrotorTin "8100000099" is
            // expected to be ignored, since the payer keeps the pending record's TIN.
            var response = await _client.PostAsJsonAsync(ApiFactory.Api + route, new { contactEmail = pending.EmailAddress, payerUtin = utin, fenrotorTin = "8100000099" });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.Equal((utin, "Registration was approved and created successfully."), (json.GetProperty("data").GetString(), json.GetProperty("message").GetString()));
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            var payer = await context.Taxpayers.SingleAsync(x => x.PayerUtin == utin);
            Assert.Equal(("Bola", "Wt8Create", "MERCHANT001", pending.EmailAddress, pending.EmployeeFENROTORTin), (payer.FirstName, payer.Surname, payer.MerchantCode, payer.Email, payer.FENROTORTin));
            Assert.Equal(pending.MobileNo, (await context.Telephones.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber)).PhoneNo1);
            Assert.Equal(pending.Address1, (await context.Addresss.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber)).Address1);
            // These routes delete the pending row after creating the payer.
            Assert.False(await context.TaxpayerTemp.AnyAsync(x => x.EmailAddress == pending.EmailAddress));
        }

        [Fact]
        public async Task ApprovalValidatesTheTinAndCreatesTaxpayerAddressAndPhone()
        {
            // The approval route validates the TIN, so here the pending record and request carry
            // the same fixed TIN.
            var pending = Pending("Ngozi", "Wt8Approve", "8100000082");
            await _factory.SeedAsync(pending);
            var utin = ApiFactory.Unique("U");

            var response = await _client.PostAsJsonAsync(ApiFactory.Api + "approve-tax-payer-individual", new { contactEmail = pending.EmailAddress, payerUtin = utin, fenrotorTin = "8100000082" });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.Equal("Registration was approved and created successfully.", json.GetProperty("message").GetString());
            Assert.Equal((utin, "Ngozi"), (json.GetProperty("data").GetProperty("stin").GetString(), json.GetProperty("data").GetProperty("name").GetString()));
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            var payer = await context.Taxpayers.SingleAsync(x => x.PayerUtin == utin);
            var address = await context.Addresss.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber);
            // LgaId 7 and the email on the address come from the pending record.
            Assert.Equal((pending.Address1, pending.EmailAddress, 7), (address.Address1, address.Email, address.LgaId));
            Assert.Equal(pending.MobileNo, (await context.Telephones.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber)).PhoneNo1);
            // Approval keeps the pending row and writes the new UTIN into His_Utin, unlike the
            // create routes.
            Assert.Equal(utin, (await context.TaxpayerTemp.SingleAsync(x => x.EmailAddress == pending.EmailAddress)).His_Utin);

            // A second approval with a new UTIN is refused because the TIN now belongs to the
            // payer just created.
            var again = await _client.PostAsJsonAsync(ApiFactory.Api + "approve-tax-payer-individual", new { contactEmail = pending.EmailAddress, payerUtin = ApiFactory.Unique("U"), fenrotorTin = "8100000082" });
            Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
            Assert.Equal("Transaction Unsuccessful: Employee Id or FenrotorTin already exist in Database.", (await ApiFactory.ReadJsonAsync(again)).GetProperty("message").GetString());
        }

        [Fact]
        public async Task PayerIdRequestWithARegisteredEmailAnswersTheEntityManagersReason()
        {
            var email = ApiFactory.Unique("adhoc") + "@wt8.example";
            // An AdhocReg already using the email is enough to refuse a new payer id request.
            await _factory.SeedAsync(new AdhocReg { STIN = ApiFactory.Unique("S"), PayerName = "Adhoc Payer", MerchantCode = "MERCHANT001", Email = email });

            var response = await _client.PostAsJsonAsync(ApiFactory.Api + "get-payerId-individual", new { contactEmail = email });

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("Transaction Unsuccessful: Registration already exist with this Email Address. " + email + ". Thank you.", (await ApiFactory.ReadJsonAsync(response)).GetProperty("data").GetString());
        }

        [Fact]
        public async Task DisapprovalRemovesThePendingRecord()
        {
            var pending = Pending("Sade", "Wt8Refuse", null);
            await _factory.SeedAsync(pending);

            var response = await _client.PostAsJsonAsync(ApiFactory.Api + "disapprove-tax-payer-individual", new { contactEmail = pending.EmailAddress });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            // The disapproval answer carries the pending record's first name in data.
            Assert.Equal(("Sade", "Registration was disapproved successfully."), (json.GetProperty("data").GetString(), json.GetProperty("message").GetString()));
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            Assert.False(await context.TaxpayerTemp.AnyAsync(x => x.EmailAddress == pending.EmailAddress));
        }

        [Fact]
        public async Task StinIsMailedToTheTaxpayer()
        {
            var payer = Payer(ApiFactory.Unique("stin") + "@wt8.example");
            await _factory.SeedAsync(payer);

            var response = await _client.GetAsync(ApiFactory.Api + "get-stin/" + payer.Email);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("STIN sent to your email address, kindly check your mail.", (await ApiFactory.ReadJsonAsync(response)).GetProperty("message").GetString());
            // The STIN mail shows the payer's UTIN inside an h2 heading.
            Assert.Contains("<h2>" + payer.PayerUtin + "</h2>", await MailBodyAsync(payer.Email));
        }

        [Fact]
        public async Task PayerDetailsUpdateChangesPhoneAndEmailAndMailsAVerificationLink()
        {
            // The payer starts with no email, so the update adds one.
            var payer = Payer(null);
            var newEmail = ApiFactory.Unique("upd") + "@wt8.example";
            await _factory.SeedAsync(payer, new Telephone { TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber, PhoneNo1 = "08000000001" });

            var response = await _client.PostAsJsonAsync(ApiFactory.Api + "update-payer-details", new { utin = payer.PayerUtin, email = newEmail, phoneNumber = "08081000082" });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Tax payer record updated successfully. A verification email has been sent.", (await ApiFactory.ReadJsonAsync(response)).GetProperty("message").GetString());
            Assert.Contains("verify-payer-email?utin=", await MailBodyAsync(newEmail));
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            var stored = await context.Taxpayers.SingleAsync(x => x.PayerUtin == payer.PayerUtin);
            // The new email is stored unverified, and the sent date is set when the verification
            // mail goes out.
            Assert.Equal((newEmail, false, true), (stored.Email, stored.IsEmailVerified, stored.VerificationEmailSentDate.HasValue));
            Assert.Equal("08081000082", (await context.Telephones.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber)).PhoneNo1);
        }

        [Fact]
        public async Task PayerDetailsUpdateKeepsThePhoneWhenTheVerificationMailCannotBeMade()
        {
            var payer = Payer(null);
            // The address has consecutive dots. The answer is still 200 but reports the failed
            // mail, and the phone change stays saved.
            var email = ApiFactory.Unique("typo") + "@wt8..example";
            await _factory.SeedAsync(payer, new Telephone { TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber, PhoneNo1 = "08000000003" });

            var response = await _client.PostAsJsonAsync(ApiFactory.Api + "update-payer-details", new { utin = payer.PayerUtin, email, phoneNumber = "08081000083" });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Failed to send email verification to " + email, (await ApiFactory.ReadJsonAsync(response)).GetProperty("message").GetString());
            using var scope = _factory.Services.CreateScope();
            Assert.Equal("08081000083", (await scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Telephones.SingleAsync(x => x.TaxPayerReferenceNumber == payer.TaxPayerReferenceNumber)).PhoneNo1);
        }

        [Fact]
        public async Task PayerEmailIsVerifiedWithinTheLinkLifetimeByTheMailedLinkOnly()
        {
            var payer = Payer(null);
            var link = await MailedVerificationLinkAsync(payer, ApiFactory.Unique("ver") + "@wt8.example");

            // Posting the plain UTIN is refused with "Payer not found". Only the value from the
            // mailed link verifies, so the link does not carry the raw UTIN.
            var byUtin = await _client.PostAsync(ApiFactory.Api + "verify-payer-email?payerUtin=" + payer.PayerUtin, null);
            var response = await _client.PostAsync(ApiFactory.Api + "verify-payer-email?payerUtin=" + link, null);

            Assert.Equal((HttpStatusCode.BadRequest, "Payer not found"), (byUtin.StatusCode, (await ApiFactory.ReadJsonAsync(byUtin)).GetProperty("message").GetString()));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.Equal((payer.PayerUtin, "Email verified successfully"), (json.GetProperty("data").GetString(), json.GetProperty("message").GetString()));
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            var stored = await context.Taxpayers.SingleAsync(x => x.PayerUtin == payer.PayerUtin);
            Assert.True(stored.IsEmailVerified && stored.EmailVerifiedDate.HasValue);
        }

        [Fact]
        public async Task PayerEmailWithNoSentDateHasNoPendingVerification()
        {
            var payer = Payer(null);
            var link = await MailedVerificationLinkAsync(payer, ApiFactory.Unique("nodate") + "@wt8.example");
            // The sent date is cleared and saved in a scope of its own before the verify request,
            // so the endpoint reads the cleared value.
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
                (await context.Taxpayers.SingleAsync(x => x.PayerUtin == payer.PayerUtin)).VerificationEmailSentDate = null;
                await context.SaveChangeAsync();
            }

            var response = await _client.PostAsync(ApiFactory.Api + "verify-payer-email?payerUtin=" + link, null);

            Assert.Equal((HttpStatusCode.BadRequest, "No pending email verification for this payer"), (response.StatusCode, (await ApiFactory.ReadJsonAsync(response)).GetProperty("message").GetString()));
        }

        private static TaxPayerTemp Pending(string firstName, string surname, string tin)
        {
            return new TaxPayerTemp
            {
                FirstName = firstName, Surname = surname, EmailAddress = ApiFactory.Unique("pend") + "@wt8.example", MobileNo = "0803" + Random.Shared.Next(1000000, 9999999),
                Address1 = "12 Wt8 Close", EmployeeFENROTORTin = tin, LgaId = 7, StateId = 2, CountryId = 1, Stateofresidence = "Wt8 State", MerchantCode = "MERCHANT001"
            };
        }

        private static Taxpayer Payer(string email)
        {
            return new Taxpayer { TaxPayerReferenceNumber = ApiFactory.Unique("TP"), PayerUtin = ApiFactory.Unique("U"), FirstName = "Emeka", Surname = "Wt8Payer", Email = email, MerchantCode = "MERCHANT001" };
        }

        /// <summary>
        /// Stores the payer with a phone, changes its email through the payer details update, and
        /// returns the utin value of the verification link mailed to the address.
        /// </summary>
        private async Task<string> MailedVerificationLinkAsync(Taxpayer payer, string email)
        {
            await _factory.SeedAsync(payer, new Telephone { TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber, PhoneNo1 = "08000000002" });
            // Only email is sent, so phoneNumber is absent from this update.
            await _client.PostAsJsonAsync(ApiFactory.Api + "update-payer-details", new { utin = payer.PayerUtin, email });
            // Takes the text after "verify-payer-email?utin=" up to a quote or ampersand. If there
            // is no match, Groups[1].Value is an empty string.
            return System.Text.RegularExpressions.Regex.Match(await MailBodyAsync(email), "verify-payer-email\\?utin=([^\"&]+)").Groups[1].Value;
        }

        private static async Task<string> MailBodyAsync(string email)
        {
            // Polls up to 100 times at 20 ms, about two seconds, because the mail can arrive after
            // the HTTP answer. The loop stops at the first captured mail.
            for (var i = 0; i < 100 && OutsideHosts.MailsTo(email).Count == 0; i++)
            {
                await Task.Delay(20);
            }
            // Parses the first captured mail's raw data as MIME and returns its HTML body. If none
            // arrived, indexing the empty list throws.
            return MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(OutsideHosts.MailsTo(email)[0].Data))).HtmlBody;
        }
    }
}
