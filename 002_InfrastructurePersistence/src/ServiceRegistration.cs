/*
 * Registers the persistence services: one database context backed either by an in-memory store or
 * by SQL Server, plus the repositories, entity manager, OTP service and the log cleanup job.
 * Repositories are transient, but each one gets the scoped context, so all of them share one
 * context within a scope.
 */
using Application.Interfaces;
using Application.LogsCleanUp;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Persistence.LogsCleanUp;
using Infrastructure.Persistence.Repositories;
using Infrastructure.Shared.DapperHelper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Infrastructure.Persistence
{
    public static class ServiceRegistration
    {
        public static void AddPersistenceInfrastructure(this IServiceCollection services, IConfiguration configuration )
        {
            // A missing setting reads as false, so SQL Server is used unless the flag is set.
            if (configuration.GetValue<bool>("UseInMemoryDatabase"))
            {
                services.AddDbContext<ApplicationDbContext>(options =>
                options.UseInMemoryDatabase("ApplicationDb").ConfigureWarnings(warnings => warnings.Ignore(InMemoryEventId.TransactionIgnoredWarning)), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            }
            else
            {
                var connectionString = configuration.GetConnectionString("DefaultConnection");
                services.AddDbContext<ApplicationDbContext>(options =>
                    options.UseSqlServer(connectionString, builder =>
                        builder.EnableRetryOnFailure()), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
            }
           

            #region Repositories
            // This open generic registration serves IRepository of any entity type.
            services.AddTransient(typeof(IRepository<>), typeof(RepositoryAsync<>));
            services.AddTransient<ICorporateRegistrationRepository, CorporateRegistrationRepositoryAsync>();
            services.AddTransient<IEntityManager, EntityManagerAsync>();
            services.AddTransient<ICleanEventLogs, CleanEventLogs>();
            services.AddHostedService<CleanEventLogsHostedService>();
            #endregion
            services.AddScoped<IOtpService, OtpService>();
            // Resolves the same scoped ApplicationDbContext instance, so in one scope IDbContext
            // and the repositories work on one context.
            services.AddScoped<IDbContext>(provider => provider.GetRequiredService<ApplicationDbContext>());
        }
        
    }
}
