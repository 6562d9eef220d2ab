namespace Application.Queries
{
    /// <summary>
    /// Compliant high-net-worth payers of the MDA whose AgencyTIN is MDAUTIN. The dashboard passes
    /// SearchTerm as null; nothing reads it or CreatedBy.
    /// </summary>
    public record GetHighNetworthTaxpayersQuery(int MDAUTIN, string MerchantCode, List<string> CompliantIdentifiers, string CreatedBy, int? Page, int? PageSize, string SearchTerm);
}
