namespace Application.Queries
{
    /// <summary>
    /// Compliant payers of the MDA whose AgencyTIN is MDAUTIN; SearchTerm (null for none) keeps payers whose UTIN or name contains it.
    /// </summary>
    public record GetCompliantTaxPayerMDAQuery(int MDAUTIN, string MerchantCode, string[] PayerType, List<string> CompliantIdentifiers, int? Page, int? PageSize, string SearchTerm);
}
