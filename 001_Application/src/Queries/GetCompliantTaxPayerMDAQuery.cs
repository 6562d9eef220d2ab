namespace Application.Queries
{
    /// <summary>
    /// Compliant payers of the MDA whose AgencyTIN is MDAUTIN. The dashboard passes SearchTerm as null
    /// and nothing reads it.
    /// </summary>
    public record GetCompliantTaxPayerMDAQuery(int MDAUTIN, string MerchantCode, string[] PayerType, List<string> CompliantIdentifiers, int? Page, int? PageSize, string SearchTerm);
}
