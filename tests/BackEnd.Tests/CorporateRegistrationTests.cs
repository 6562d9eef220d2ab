/*
 * Posts corporate registrations to the get-payerId-corporate route of the real program. It checks
 * the JSON answer, the stored agent, contact and payer rows, and the mails that OutsideHosts
 * captured. CorporateRequestAsync seeds a fresh transaction OTP, plus any extra rows, and builds a
 * request dictionary around it. Tests then edit keys before posting. RefusedPayerCountAsync
 * expects a 400 with the prefixed reason and returns how many payers the UTIN has, which shows
 * whether the refusal came before or after the save. Each test uses its own fixed UTIN so its rows
 * stay apart in the shared store.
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
    public class CorporateRegistrationTests : IClassFixture<ApiFactory>
    {
        private const string Registration = ApiFactory.Api + "get-payerId-corporate";
        private readonly ApiFactory _factory;

        public CorporateRegistrationTests(ApiFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task CorporatePayerIsRegistered()
        {
            // The office id is drawn from 900000–999999 so it is kept apart from offices seeded
            // elsewhere in the shared store.
            var office = new RevenueOffice { RevenueOfficeId = Random.Shared.Next(900000, 999999), RevenueOfficeName = ApiFactory.Unique("Office"), MerchantCode = "MERCHANT001" };
            var regType = new RegistrationType { RegTypeCode = ApiFactory.Unique("C"), RegType = ApiFactory.Unique("Corporate") };
            // The office and registration type are seeded together with the OTP. Their values then
            // replace the request defaults, so the registration looks them up by RegType name and
            // office id.
            var request = await CorporateRequestAsync("9190000001", office, regType);
            request["registrationType"] = regType.RegType;
            request["revenueOfficeId"] = office.RevenueOfficeId;

            var response = await _factory.CreateClient().PostAsJsonAsync(Registration, request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.True(json.GetProperty("succeeded").GetBoolean());
            Assert.Equal("Transaction Successful. Registration complete and activated.", json.GetProperty("data").GetString());
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            var agent = await context.TaxAgents.Include(x => x.ContactPersons).SingleAsync(x => x.TaxAgentTin == "9190000001");
            // The request sent "  Corp   Nine  Ltd ", so the stored name shows trimming and
            // collapsing of inner spaces. businessOwnership "2" arrives as the integer 2.
            Assert.Equal(("Corp Nine Ltd", "RC9190001", new DateTime(2015, 4, 20), 2, "MERCHANT001", true), (agent.OrganizationName, agent.RegistrationNumber, agent.DateOfIncorporation, agent.BusinessOwnshipId, agent.MerchantCode, agent.IsActive));
            Assert.Equal((office.RevenueOfficeId, office.RevenueOfficeName), (agent.RevenueOfficeId, agent.RevenueOfficeName));
            // The generated FENROTOR TIN is ten digits with no leading zero.
            Assert.Matches("^[1-9][0-9]{9}$", agent.FENROTORTin);
            var contact = Assert.Single(agent.ContactPersons);
            // The contact row takes the company name, the contact phone, the company email and the
            // registration type's code rather than its name.
            Assert.Equal(("Corp Nine Ltd", "08030009190", request["companyEmail"], regType.RegTypeCode), (contact.Name, contact.MobileNo, (object)contact.Email, contact.RegistrationTypeCode));
            // 32 lowercase hex digits is the shape of a Guid formatted with "N".
            Assert.Matches("^[0-9a-f]{32}$", contact.TaxPayerReferenceNumber);
            var payer = await context.Taxpayers.SingleAsync(x => x.PayerUtin == "9190000001");
            // The payer's email is the company email. DateOfBirth 1990-03-05 is not in the
            // request, so it has to come from a source other than the request.
            Assert.Equal((request["companyEmail"], "MERCHANT001", new DateTime(1990, 3, 5), "Eze"), ((object)payer.Email, payer.MerchantCode, payer.DateOfBirth, payer.Surname));
            // StaffNumber is digits wrapped in parentheses.
            Assert.Matches(@"^\([0-9]+\)$", payer.StaffNumber);
            // Assert.Single needs exactly one mail per address. This holds because every request
            // gets its own mail prefix, so other tests' mails never match.
            Assert.Equal("Corporate Registration", Assert.Single(OutsideHosts.MailsTo((string)request["email"])).Headers["Subject"]);
            Assert.Equal("Corporate Registration Access Account", Assert.Single(OutsideHosts.MailsTo((string)request["companyEmail"])).Headers["Subject"]);
        }

        [Theory]
        [InlineData(false, "Transaction OTP not found")]
        [InlineData(true, "Transaction OTP not Correct")]
        public async Task TransactionOtpIsChecked(bool codeExists, string expected)
        {
            var request = await CorporateRequestAsync("9190000005");
            // With a known code but a changed value the reason is "not Correct". With a code that
            // was never seeded it is "not found". Both refuse before any payer is saved, hence
            // count 0.
            if (codeExists)
            {
                request["transactionOtp"] = "000000";
            }
            else
            {
                request["transactionOtpCode"] = ApiFactory.Unique("OTPC");
            }

            Assert.Equal(0, await RefusedPayerCountAsync(request, expected));
        }

        /// <summary>
        /// The first registration writes the payer as the job stores it; the second must find it.
        /// </summary>
        [Fact]
        public async Task PayerAlreadyRegisteredIsRefused()
        {
            var client = _factory.CreateClient();
            // The second request seeds its own new OTP, so the refusal is for the UTIN, not a
            // reused code. Count 1 shows the first payer stays and no second one is added.
            var first = await client.PostAsJsonAsync(Registration, await CorporateRequestAsync("9190000004"));
            Assert.Equal(HttpStatusCode.OK, first.StatusCode);

            Assert.Equal(1, await RefusedPayerCountAsync(await CorporateRequestAsync("9190000004"), "A Payer exist with the UTIN 9190000004. Thanks."));
        }

        [Fact]
        public async Task FailedUtinCheckStopsRegistration()
        {
            // Count 0 shows that the UTIN's not-active result stops the registration before any
            // payer is written.
            Assert.Equal(0, await RefusedPayerCountAsync(await CorporateRequestAsync("9190000003"), "UTIN 9190000003 is not active."));
        }

        [Fact]
        public async Task UnsentMailIsReportedAfterTheRegistrationIsSaved()
        {
            var request = await CorporateRequestAsync("9190000006");
            // With all three addresses gone no mail can go out. The reply is still a 400 whose
            // reason begins with a space, yet count 1 shows the registration was saved before the
            // mail step.
            request.Remove("email");
            request.Remove("companyEmail");
            request.Remove("contactPersonEmail");

            Assert.Equal(1, await RefusedPayerCountAsync(request, " Transaction Successful but mail notification not sent. Business registration complete and activated."));
        }

        [Fact]
        public async Task UploadedDocumentMovesToTheAgentTin()
        {
            var file = new Domain.Entities.File { FileId = ApiFactory.Unique("F"), RefNo = ApiFactory.Unique("DOC"), FileName = "cac.pdf", Ext = ".pdf", ByteData = new byte[] { 1, 2, 3 }, FileTypeId = 1, DocumentId = 2, CreatedBy = "clerk", IsActive = true };
            var request = await CorporateRequestAsync("9190000002", file);
            // This registration type and documentRefNumber link the seeded upload, found by its
            // RefNo, to the registration.
            request["registrationType"] = "IndRetailerWithNoTIN";
            request["documentRefNumber"] = file.RefNo;

            var response = await _factory.CreateClient().PostAsJsonAsync(Registration, request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            // Files are looked up by the UTIN as RefNo. Finding both here means the upload was
            // re-keyed and a second copy was written.
            var files = await context.FilesRepository.Where(x => x.RefNo == "9190000002").ToListAsync();
            var moved = Assert.Single(files, x => x.FileId == file.FileId);
            // The moved file keeps its FileId and gains a 32-hex prefix before "cac.pdf".
            Assert.Matches("^[0-9a-f]{32}cac.pdf$", moved.FileName);
            var copy = Assert.Single(files, x => x.FileId != file.FileId);
            // The copy has its own FileId but the same prefixed name and bytes, and its Caption
            // holds the UTIN.
            Assert.Equal((moved.FileName, "9190000002"), (copy.FileName, copy.Caption));
            Assert.Equal(new byte[] { 1, 2, 3 }, copy.ByteData);
            // The reupload row is keyed by the upload's original RefNo, while Fileid2 and
            // TaxAgentTin record the moved file's FileId and the UTIN.
            var reupload = await context.DocumentReuploads.SingleAsync(x => x.FileId == file.RefNo);
            Assert.Equal((file.FileId, "9190000002"), (reupload.Fileid2, reupload.TaxAgentTin));
        }

        [Fact]
        public async Task TaxAgentRegistrationIsDisapproved()
        {
            var id = Random.Shared.Next(900000, 999999);
            await _factory.SeedAsync(new AdhocReg { AdhocRegID = id, STIN = ApiFactory.Unique("ST"), PayerName = "Bola Agents", MerchantCode = "MERCHANT001" });

            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "self-disapprove-taxagents-registration-request", new { adhocRegID = id });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.Equal((true, "Transaction is successful"), (json.GetProperty("succeeded").GetBoolean(), json.GetProperty("message").GetString()));
            using var scope = _factory.Services.CreateScope();
            // Disapproval deletes the AdhocReg row, so finding it by id yields null.
            Assert.Null(await scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().AdhocRegs.FindAsync(id));
        }

        [Fact]
        public async Task AgentDetailsAreUpdated()
        {
            var reference = ApiFactory.Unique("R");
            var utin = ApiFactory.Unique("U");
            // All three rows share the reference. The payer's PayerUtin equals the agent's TIN,
            // which is the utin the command sends.
            await _factory.SeedAsync(
                new Taxpayer { PayerUtin = utin, TaxAgentReferenceNumber = reference, MerchantCode = "MERCHANT001", Surname = "Old" },
                new TaxAgent { TaxAgentReferenceNumber = reference, TaxAgentTin = utin, OrganizationName = "Old Name", BillingCategory = BillingCategory.TaxAgent },
                new AgentContact { TaxAgentReferenceNumber = reference, Name = "Old" });
            var command = new { utin, cacRegistrationNo = "RC77", organizationName = "Bola Agents Ltd", street = "2 Broad Street", city = "Lagos", agentEmail = "bola@agents.test", surName = "Bello", firstName = "Bola", otherName = "Ade", phoneNo = "08039999999", stateId = 5, lgaId = 6, townId = 7, countryId = 1, revenueOfficeID = 9 };

            var response = await _factory.CreateClient().PostAsJsonAsync(ApiFactory.Api + "update-agent-details", command);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            Assert.Equal((true, "Updated Successfully"), (json.GetProperty("succeeded").GetBoolean(), json.GetProperty("data").GetString()));
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            var agent = await context.TaxAgents.SingleAsync(x => x.TaxAgentReferenceNumber == reference);
            Assert.Equal(("Bola Agents Ltd", "RC77", "bola@agents.test"), (agent.OrganizationName, agent.CacRegistrationNumber, agent.Email));
            var contact = await context.AgentContacts.SingleAsync(x => x.TaxAgentReferenceNumber == reference);
            // The contact name is surname, first name and other name joined by single spaces.
            // LGAId comes from lgaId 6.
            Assert.Equal(("Bello Bola Ade", "08039999999", 6), (contact.Name, contact.MobilePhone, contact.LGAId));
            var payer = await context.Taxpayers.SingleAsync(x => x.PayerUtin == utin);
            // street becomes ResidentialAddress, stateId 5 becomes StateResidenceId, and
            // revenueOfficeID 9 becomes TaxOfficeId.
            Assert.Equal(("Bello", "2 Broad Street", 5, 9), (payer.Surname, payer.ResidentialAddress, payer.StateResidenceId, payer.TaxOfficeId));
        }

        /// <summary>
        /// Posts the registration, checks it is refused with the message, and returns how many
        /// payers are stored under its UTIN.
        /// </summary>
        private async Task<int> RefusedPayerCountAsync(Dictionary<string, object> request, string expected)
        {
            var response = await _factory.CreateClient().PostAsJsonAsync(Registration, request);

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var json = await ApiFactory.ReadJsonAsync(response);
            // Refusals put the reason under "data", prefixed with "Transaction Unsuccessful: ".
            Assert.Equal((false, "Transaction Unsuccessful: " + expected), (json.GetProperty("succeeded").GetBoolean(), json.GetProperty("data").GetString()));
            using var scope = _factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            var utin = (string)request["utin"];
            return await context.Taxpayers.CountAsync(x => x.PayerUtin == utin);
        }

        /// <summary>
        /// Seeds the rows with a transaction OTP, and returns a registration request for the UTIN
        /// carrying that OTP.
        /// </summary>
        private async Task<Dictionary<string, object>> CorporateRequestAsync(string utin, params object[] rows)
        {
            // A fresh code per request keeps one test's OTP from being consumed or matched by
            // another. The OtpValue equals the request's transactionOtp so the check passes by
            // default.
            var code = ApiFactory.Unique("OTPC");
            await _factory.SeedAsync(rows.Append(new TransactionOtp { Code = code, OtpValue = "482913" }).ToArray());
            // The shared unique prefix gives all three addresses one identity, so
            // OutsideHosts.MailsTo counts only this request's mails.
            var mail = ApiFactory.Unique("corp");
            return new Dictionary<string, object>
            {
                ["payerUtin"] = utin,
                ["utin"] = utin,
                ["superTaxAgentUtin"] = ApiFactory.Unique("S"),
                ["companyName"] = "  Corp   Nine  Ltd ",
                ["email"] = mail + "@org.test",
                ["companyEmail"] = mail + "@company.test",
                ["contactPersonEmail"] = mail + "@contact.test",
                ["contactName"] = "Ngozi Eze",
                ["contactPhoneNo"] = "08030009190",
                ["surname"] = "Eze",
                ["firstName"] = "Ngozi",
                ["businessOwnership"] = "2",
                ["lgaId"] = 4,
                ["registrationType"] = "Corporate",
                ["transactionOtpCode"] = code,
                ["transactionOtp"] = "482913",
            };
        }
    }
}
