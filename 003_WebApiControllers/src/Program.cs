/*
 * Composition root of the Web API. It registers controllers, API versioning that defaults to 1.0,
 * the shared infrastructure services, AutoMapper and MediatR handlers found in the assembly
 * holding Application.Response<>, and persistence. It then maps the controllers and serves
 * requests.
 */
using Application.Interfaces;
using Infrastructure.Persistence;
using Infrastructure.Shared.ApiNegotiator;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Services;
using Microsoft.AspNetCore.Mvc;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllers();
builder.Services.AddApiVersioning(options =>
{
    options.DefaultApiVersion = new ApiVersion(1, 0);
    options.AssumeDefaultVersionWhenUnspecified = true;
    options.ReportApiVersions = true;
});

builder.Services.AddHttpContextAccessor();
builder.Services.AddTransient<IDateTimeService, DateTimeService>();
builder.Services.AddTransient<IDapper, DapperService>();
builder.Services.AddTransient<IEmailService, EmailService>();
// Typed client: GenericHttpClientHandlerService receives an HttpClient from the factory each time
// it is resolved.
builder.Services.AddHttpClient<IGenericHttpClientHandlerService, GenericHttpClientHandlerService>();
builder.Services.AddAutoMapper(_ => { }, typeof(Application.Response<>).Assembly);
builder.Services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(Application.Response<>).Assembly));
builder.Services.AddPersistenceInfrastructure(builder.Configuration);

var app = builder.Build();

app.MapControllers();

app.Run();

public partial class Program
{
}
