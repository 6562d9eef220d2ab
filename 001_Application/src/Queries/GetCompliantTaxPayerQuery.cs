namespace Application.Queries
{
    /// <summary>
    /// Merchant-wide compliant payers. The dashboard passes SearchTerm as null and nothing reads it.
    /// </summary>
    public record GetCompliantTaxPayerQuery(int AgencyRevenueId, string MerchantCode, string[] PayerType, List<string> CompliantIdentifiers, int? Page, int? PageSize, string SearchTerm);
}
