namespace Application.Queries
{
    /// <summary>
    /// Merchant-wide compliant high-net-worth payers; SearchTerm (null for none) keeps payers whose UTIN or name contains it.
    /// </summary>
    public record GetCompliantHighNetworthTaxPayersQuery(int AgencyRevenueId, string MerchantCode, string[] PayerType, List<string> CompliantIdentifiers, int? Page, int? PageSize, string SearchTerm);
}
