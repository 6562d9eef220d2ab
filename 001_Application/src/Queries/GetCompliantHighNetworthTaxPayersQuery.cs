namespace Application.Queries
{
    /// <summary>
    /// Merchant-wide compliant high-net-worth payers. The dashboard passes SearchTerm as null and
    /// nothing reads it.
    /// </summary>
    public record GetCompliantHighNetworthTaxPayersQuery(int AgencyRevenueId, string MerchantCode, string[] PayerType, List<string> CompliantIdentifiers, int? Page, int? PageSize, string SearchTerm);
}
