namespace Application.Queries
{
    /// <summary>
    /// Compliant high-net-worth payers of the MDA whose AgencyTIN is MDAUTIN, flagged by CreatedBy;
    /// SearchTerm (null for none) keeps payers whose UTIN or name contains it.
    /// </summary>
    public record GetHighNetworthTaxpayersQuery(int MDAUTIN, string MerchantCode, List<string> CompliantIdentifiers, string CreatedBy, int? Page, int? PageSize, string SearchTerm);
}
