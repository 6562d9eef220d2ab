/*
 * Supplies the queries for tax agents, reading their rows through the EF Core set taken from the
 * context passed in, on top of the generic base repository; one query lists matching agents, the
 * other checks a registration number is not yet used.
 */
using Application.Interfaces;
using Domain.Entities.TaxAgents;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.DapperHelper;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public class CorporateRegistrationRepositoryAsync : RepositoryAsync<TaxAgent>, ICorporateRegistrationRepository
    {
        private readonly DbSet<TaxAgent> _taxAgent;
        private readonly IDapper _dapper;
        public CorporateRegistrationRepositoryAsync(ApplicationDbContext dbContext) : base(dbContext)
        {
            _taxAgent = dbContext.Set<TaxAgent>();
        }
        public async Task<IEnumerable<TaxAgent>> GetByPayerUtin(string payerUtin, string merchantCode, CancellationToken cancellationToken)
        {
            // Lowercasing both sides makes the registration number match case-insensitive; the
            // merchant code must match exactly.
            return await _taxAgent
                  .Where(x => x.RegistrationNumber.ToLower() == payerUtin.ToLower() && x.MerchantCode == merchantCode)
                  .ToListAsync(cancellationToken);
        }
        public Task<bool> IsUniqueCACNumberAsync(string cACNumber)
        {

            // True when no row has this registration number, so an empty table also returns true.
            return _taxAgent
                   .AllAsync(p => p.RegistrationNumber != cACNumber);
        }
    }
}
