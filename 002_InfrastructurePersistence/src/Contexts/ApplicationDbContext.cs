using Application.Interfaces;
using Domain.Common;
using Domain.Entities;
using Domain.Entities.TaxAgents;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Options;

namespace Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// Application context. The SaveChangesAsync overload here stamps auditable entities and writes
    /// an Audit row per changed entity. SaveChangeAsync skips both.
    /// </summary>
    public class ApplicationDbContext : DbContext, IDbContext
    {
        private readonly IDateTimeService _dateTime;
        private IDbContextTransaction? _currentTransaction;

        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options, IDateTimeService dateTime) : base(options)
        {
            _dateTime = dateTime;
        }

        /// <summary>
        /// Only this constructor sets the 30-minute command timeout. The one taking
        /// IDateTimeService keeps the provider default.
        /// </summary>
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
        {
            Database.SetCommandTimeout(TimeSpan.FromMinutes(30));
        }


        public DbSet<Audit> AuditLogs { get; set; }
        public DbSet<TaxAgent> TaxAgents { get; set; }
        public DbSet<Taxpayer> Taxpayers { get; set; }
        public DbSet<ClassOfEmployees> ClassOfEmployee { get; set; }
        public DbSet<Gender> Genders { get; set; }
        public DbSet<MaritalStatus> MaritalStatuses { get; set; }

        public DbSet<Telephone> Telephones { get; set; }
        public DbSet<Individualcontact> Individualcontacts { get; set; }
        public DbSet<Address> Addresss { get; set; }
        public DbSet<RevenueOffice> RevenueOffices { get; set; }
        public DbSet<State> States { get; set; }
        public DbSet<Country> Countries { get; set; }
        public DbSet<Lga> Lgas { get; set; }
        public DbSet<Town> Towns { get; set; }
        public DbSet<Organizatiocontact> Organizatiocontacts { get; set; }
        public DbSet<ContactPerson> ContactPersons { get; set; }
        public DbSet<BusinessType> BusinessTypes { get; set; }
        public DbSet<BusinessOwnship> BusinessOwnships { get; set; }
        public DbSet<AdhocReg> AdhocRegs { get; set; }
        public DbSet<TaxAgentMappingAudit> TaxAgentMappingAudit { get; set; }
        public DbSet<PayerCleanUpRecords> PayerCleanUpRecords { get; set; }
        public DbSet<TaxPayerTemp> TaxpayerTemp { get; set; }
        public DbSet<RegistrationType> RegistrationType { get; set; }
        public DbSet<RegistrationChannel> Channel { get; set; }
        public DbSet<AgencyMap> AgencyMap { get; set; }
        public DbSet<Agency> Agencies { get; set; }
        public DbSet<BusinessTypeClass> BusinessTypeClass { get; set; }
        public DbSet<OtpCode> OtpCodes { get; set; }
        public DbSet<DelistedEmployeeRecord> DelistedEmployeeRecords { get; set; }





        public virtual async Task<int> SaveChangesAsync(CancellationToken cancellationToken = new CancellationToken(), string? userId = null)

        {
            // The audit hook must run first, so the Audit rows it adds are saved in the same call
            // as the changes they record.
            OnBeforeSaveChanges(userId);
            return await base.SaveChangesAsync(cancellationToken);
        }

        public virtual async Task<int> SaveChangeAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return await base.SaveChangesAsync(cancellationToken);


        }
        private void OnBeforeSaveChanges(string? userId)
        {

            // Changes are detected first so that entry states reflect property edits made since
            // the last save.
            ChangeTracker.DetectChanges();
            var auditEntries = new List<AuditEntry>();
            foreach (var entry in ChangeTracker.Entries<AuditableEntity>())
            {
                switch (entry.State)
                {
                    case EntityState.Modified:
                        entry.Entity.ModifiedOn = DateTime.UtcNow;
                        entry.Entity.ModifiedBy = userId;
                        break;

                    case EntityState.Added:
                        // Timestamps are UTC. CreatedBy and ModifiedBy are null when no userId is
                        // passed.
                        entry.Entity.CreatedOn = DateTime.UtcNow;
                        entry.Entity.CreatedBy = userId;
                        break;
                    default:
                        break;

                }
            }
            foreach (var entry in ChangeTracker.Entries())
            {

                // Audit rows are never audited themselves. Unchanged and detached entries produce
                // no entry.
                if (entry.Entity is Audit || entry.State == EntityState.Detached || entry.State == EntityState.Unchanged)
                    continue;

                var auditEntry = new AuditEntry(entry);
                auditEntry.TableName = entry.Entity.GetType().Name;
                auditEntry.UserId = userId;
                auditEntries.Add(auditEntry);
                foreach (var property in entry.Properties)
                {
                    var propName = property.Metadata.Name;
                    if (property.Metadata.IsPrimaryKey())
                    {
                        // Key values are recorded in every state so each Audit row can be traced
                        // to its row.
                        auditEntry.KeyValues[propName] = property.CurrentValue;
                    }
                    else
                    {
                        switch (entry.State)
                        {
                            case EntityState.Added:
                                auditEntry.AuditType = Application.Enums.AuditType.Create;
                                auditEntry.NewValues[propName] = property.CurrentValue;
                                break;

                            case EntityState.Deleted:
                                auditEntry.AuditType = Application.Enums.AuditType.Delete;
                                auditEntry.OldValues[propName] = property.OriginalValue;
                                break;

                            case EntityState.Modified:
                                // For updates, only properties that actually changed are copied
                                // into ChangedColumns and the old and new values.
                                if (property.IsModified)
                                {
                                    auditEntry.ChangedColumns.Add(propName);
                                    auditEntry.AuditType = Application.Enums.AuditType.Update;
                                    auditEntry.OldValues[propName] = property.OriginalValue;
                                    auditEntry.NewValues[propName] = property.CurrentValue;
                                }
                                break;

                            default:
                                continue;

                               


                        }
                    }

                }
            }
            // Audit rows are added after the loop so the change tracker is not changed while it is
            // being enumerated.
            foreach (var auditEntry in auditEntries)
            {
                AuditLogs.Add(auditEntry.ToAudit());
            }
        }


        protected override void OnModelCreating(ModelBuilder builder)
        {
            // Every decimal column becomes decimal(18,2), so SQL Server rounds extra places. For
            // example, 1.235 is stored as 1.24.
            foreach (var property in builder.Model.GetEntityTypes()
    .SelectMany(t => t.GetProperties())
    .Where(p => p.ClrType == typeof(decimal) || p.ClrType == typeof(decimal?)))
            {
                property.SetColumnType("decimal(18,2)");
            }

            // Towns are keyed by TownID together with LgaId, so the same TownID can appear under
            // different LGAs.
            builder.Entity<Town>().HasKey(o => new
            {
                o.TownID,
                o.LgaId
            });
            base.OnModelCreating(builder);

        }
        public async Task BeginTransactionAsync(CancellationToken cancellationToken)
        {
            // A nested begin reuses the open transaction, and the outer commit or rollback ends
            // it.
            if (_currentTransaction is not null)
                return;

            _currentTransaction = await Database.BeginTransactionAsync(cancellationToken);
        }
        public async Task CommitTransactionAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Pending changes are saved through the audit hook before the commit. Any failure
                // rolls back and is rethrown.
                await SaveChangesAsync(cancellationToken);
                if (_currentTransaction is not null)
                    await _currentTransaction.CommitAsync(cancellationToken);
            }
            catch
            {
                await RollbackTransactionAsync(cancellationToken);
                throw;
            }
            finally
            {
                // The transaction is always disposed and cleared, so the next
                // BeginTransactionAsync starts a fresh one.
                if (_currentTransaction is not null)
                {
                    _currentTransaction.Dispose();
                    _currentTransaction = null;
                }
            }
        }

        public async Task RollbackTransactionAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (_currentTransaction is not null)
                    await _currentTransaction.RollbackAsync(cancellationToken);
            }
            finally
            {
                // The transaction is cleared even if the rollback itself throws.
                if (_currentTransaction is not null)
                {
                    _currentTransaction.Dispose();
                    _currentTransaction = null;
                }
            }
        }

        /// <summary>
        /// Runs func under the configured execution strategy. Func may run more than once, so it
        /// must be safe to repeat and should open its own transaction.
        /// </summary>
        public async Task RetryOnExceptionAsync(Func<Task> func)
        {
            var strategy = Database.CreateExecutionStrategy();
            await strategy.ExecuteAsync(func);
        }
    }
}
