/*
 * Exposes one method, GetTaxPayerPk, that returns a string.
 */
namespace Application.Interfaces
{
    public interface IDbContext
    {
        string GetTaxPayerPk();
    }
}
