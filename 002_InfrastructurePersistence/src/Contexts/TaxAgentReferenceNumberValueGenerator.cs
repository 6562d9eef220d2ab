using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// Fills a new TaxAgent's TaxAgentReferenceNumber, when it is added without one, with a
    /// 32-character lowercase hex number that no stored TaxAgent row uses.
    /// </summary>
    public class TaxAgentReferenceNumberValueGenerator : ValueGenerator<string>
    {
        public override bool GeneratesTemporaryValues => false;

        public override string Next(EntityEntry entry)
        {
            var taxAgents = ((ApplicationDbContext)entry.Context).TaxAgents.AsNoTracking();
            return ApplicationDbContext.NewKey(k => taxAgents.Any(o => o.TaxAgentReferenceNumber == k));
        }
    }
}
