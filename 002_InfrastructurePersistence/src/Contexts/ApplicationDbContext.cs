using Application.Interfaces;
using Domain.Common;
using Domain.Entities;
using Domain.Entities.Assessment;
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
        private bool _auditEnabled = true;
        private readonly HashSet<string> _issuedTaxPayerPks = new HashSet<string>();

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
        public DbSet<TaxPayerOrganisation> TaxPayerOrganisations { get; set; }
        public DbSet<HighNetWorthIndividual> HighNetWorthIndividuals { get; set; }
        public DbSet<AgentContact> AgentContacts { get; set; }
        public DbSet<TaxAgentRegistrationRequest> TaxAgentRegistrationRequests { get; set; }
        public DbSet<TaxAgentMergerEntity> TaxpayerMergers { get; set; }
        public DbSet<PaymentAccount> PaymentAccounts { get; set; }
        public DbSet<DemandNoticeDetail> DemandNoticeDetails { get; set; }
        public DbSet<Assessment> Assessments { get; set; }
        public DbSet<CustomerMandate> CustomerMandates { get; set; }
        public DbSet<TaxAgentType> TaxAgentTypes { get; set; }
        public DbSet<AssessmentMethod> AssessmentMethods { get; set; }
        public DbSet<Domain.Entities.File> FilesRepository { get; set; }
        public DbSet<DocumentReupload> DocumentReuploads { get; set; }
        public DbSet<Director> Director { get; set; }





        public virtual async Task<int> SaveChangesAsync(CancellationToken cancellationToken = new CancellationToken(), string? userId = null)

        {
            // The audit hook must run first, so the Audit rows it adds are saved in the same call
            // as the changes they record. Keys that the database generates are known only after
            // that call, so the Audit rows of those entries are added and saved after it.
            var awaitingKeys = OnBeforeSaveChanges(userId);
            var saved = await base.SaveChangesAsync(cancellationToken);
            if (awaitingKeys.Count == 0)
                return saved;

            foreach (var auditEntry in awaitingKeys)
            {
                foreach (var property in auditEntry.Entry.Properties.Where(p => p.Metadata.IsPrimaryKey()))
                    auditEntry.KeyValues[property.Metadata.Name] = property.CurrentValue;
                AuditLogs.Add(auditEntry.ToAudit());
            }
            await base.SaveChangesAsync(cancellationToken);
            return saved;
        }

        public virtual async Task<int> SaveChangeAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return await base.SaveChangesAsync(cancellationToken);


        }
        private List<AuditEntry> OnBeforeSaveChanges(string? userId)
        {
            // DisableAudit switches the whole hook off: no stamping and no Audit rows until
            // EnableAudit.
            if (!_auditEnabled)
                return new List<AuditEntry>();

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
            // being enumerated. Entries whose key the database has yet to generate are returned,
            // to be audited after the save.
            var awaitingKeys = auditEntries.Where(e => e.Entry.Properties.Any(p => p.Metadata.IsPrimaryKey() && p.IsTemporary)).ToList();
            foreach (var auditEntry in auditEntries.Except(awaitingKeys))
            {
                AuditLogs.Add(auditEntry.ToAudit());
            }
            return awaitingKeys;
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

            // Taxpayer keys are issued on the client when a row is added, so the key can be used
            // for the address and telephone rows before the save.
            builder.Entity<Taxpayer>().Property(o => o.TaxPayerReferenceNumber)
                .HasValueGenerator<TaxPayerPkValueGenerator>();

            // Contact persons belong to a tax agent through the agent's reference number, so that
            // number is an alternate key and is issued on the client when an agent is added
            // without one.
            builder.Entity<TaxAgent>().HasMany(o => o.ContactPersons).WithOne()
                .HasForeignKey(o => o.TaxAgentReferenceNumber)
                .HasPrincipalKey(o => o.TaxAgentReferenceNumber);
            builder.Entity<TaxAgent>().Property(o => o.TaxAgentReferenceNumber)
                .HasValueGenerator<TaxAgentReferenceNumberValueGenerator>();

            // An OTP attempt is saved only if no other call has saved one since it read the count.
            builder.Entity<OtpCode>().Property(o => o.AttemptCount).IsConcurrencyToken();

            // Read through Set<TransactionOtp>() only, so it is added to the model here.
            builder.Entity<TransactionOtp>();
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

        /// <summary>
        /// Returns a new Taxpayer key (32 lowercase hex characters) that no stored Taxpayer row
        /// uses and that this context has not issued before.
        /// </summary>
        public string GetTaxPayerPk()
        {
            var key = NewKey(k => _issuedTaxPayerPks.Contains(k) || Taxpayers.AsNoTracking().Any(o => o.TaxPayerReferenceNumber == k));
            _issuedTaxPayerPks.Add(key);
            return key;
        }

        /// <summary>
        /// Returns a new file key (32 lowercase hex characters) that no stored or pending File row
        /// uses as FileId or as a file-name prefix.
        /// </summary>
        public string GetFilePk()
        {
            return NewKey(k => FilesRepository.Local.Any(o => o.FileId == k || (o.FileName != null && o.FileName.StartsWith(k)))
                || FilesRepository.AsNoTracking().Any(o => o.FileId == k || o.FileName.StartsWith(k)));
        }

        /// <summary>
        /// A new key of 32 lowercase hex characters for which isTaken answers false.
        /// </summary>
        internal static string NewKey(Func<string, bool> isTaken)
        {
            string key;
            do
            {
                key = Guid.NewGuid().ToString("N");
            }
            while (isTaken(key));

            return key;
        }

        /// <summary>
        /// Switches the audit hook of SaveChangesAsync off for this context until EnableAudit.
        /// </summary>
        public Task DisableAudit()
        {
            _auditEnabled = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Switches the audit hook of SaveChangesAsync back on.
        /// </summary>
        public Task EnableAudit()
        {
            _auditEnabled = true;
            return Task.CompletedTask;
        }
    }
}
