// Replacement for the outside web services the registration code calls (FENROTOR TIN portal,
// UTIN validation, TaxSmart high-net-worth list). Every answer is looked up in the records of the
// JSON file named by the "Records" setting; nothing else is answered.
using System.Text.Json;

namespace OutsideServices
{
    public static class StubServer
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var path = builder.Configuration["Records"] ?? throw new InvalidOperationException("Start with --Records <file.json>.");
            var records = JsonSerializer.Deserialize<Records>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            var app = builder.Build();

            app.MapGet("/Individual/FENROTORVerificationIndividualRecord/{tin}", (string tin) =>
            {
                var person = records.Individuals.FirstOrDefault(x => x.Tin == tin);
                return person == null
                    ? Results.NotFound(new { succeeded = false })
                    : Results.Ok(new { succeeded = true, data = new { first_Name = person.FirstName, last_Name = person.LastName, middle_Name = person.MiddleName } });
            });

            app.MapGet("/Individual/GroupFENROTORVerificationIndividualRecord/TAX_PAYER_NAME/{name}", (string name) =>
            {
                var found = records.Individuals
                    .Where(x => string.Equals(FullName(x.FirstName, x.MiddleName, x.LastName), name.Trim(), StringComparison.OrdinalIgnoreCase))
                    .Select(x => new { firstName = x.FirstName, lastName = x.LastName, middleName = x.MiddleName, employerName = x.EmployerName, address = x.Address, taxPayerReferenceNo = x.TaxPayerReferenceNo })
                    .ToList();
                return Results.Ok(new { succeeded = found.Count > 0, data = found });
            });

            app.MapGet("/NonIndividual/INT/VerificationNonIndividualDetails/{tin}", (string tin) =>
            {
                var organisation = records.NonIndividuals.FirstOrDefault(x => x.Tin == tin);
                return organisation == null
                    ? Results.NotFound(new { succeeded = false })
                    : Results.Ok(new { succeeded = true, data = new { registeredName = organisation.RegisteredName } });
            });

            app.MapGet("/validUtin/{utin}", (string utin) =>
            {
                var record = records.Utins.FirstOrDefault(x => x.Utin == utin);
                return record == null
                    ? Results.NotFound(new { status = "404", message = $"UTIN {utin} was not found." })
                    : Results.Ok(new { status = record.Status, message = record.Message, dateCreated = record.DateCreated, dob = record.Dob, cacNumber = record.CacNumber });
            });

            app.MapGet("/assessment/allHighNetworthPayers", (HttpRequest request) =>
            {
                string merchant = request.Headers["Tss-Merchant"];
                return Results.Ok(new { data = records.HighNetworthPayers.Where(x => x.GetProperty("merchantCode").GetString() == merchant) });
            });

            return app;
        }

        private static string FullName(params string[] parts)
        {
            return string.Join(" ", parts.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
        }
    }

    public class Records
    {
        public List<Individual> Individuals { get; set; } = new();
        public List<NonIndividual> NonIndividuals { get; set; } = new();
        public List<UtinRecord> Utins { get; set; } = new();
        public List<JsonElement> HighNetworthPayers { get; set; } = new();
    }

    public class Individual
    {
        public string Tin { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string EmployerName { get; set; }
        public string Address { get; set; }
        public string TaxPayerReferenceNo { get; set; }
    }

    public class NonIndividual
    {
        public string Tin { get; set; }
        public string RegisteredName { get; set; }
    }

    public class UtinRecord
    {
        public string Utin { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public string DateCreated { get; set; }
        public string Dob { get; set; }
        public string CacNumber { get; set; }
    }
}
