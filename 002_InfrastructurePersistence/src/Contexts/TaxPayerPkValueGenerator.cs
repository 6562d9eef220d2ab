using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// Fills a new Taxpayer's TaxPayerReferenceNumber from ApplicationDbContext.GetTaxPayerPk when
    /// the row is added without one.
    /// </summary>
    public class TaxPayerPkValueGenerator : ValueGenerator<string>
    {
        public override bool GeneratesTemporaryValues => false;

        public override string Next(EntityEntry entry)
        {
            return ((ApplicationDbContext)entry.Context).GetTaxPayerPk();
        }
    }
}
