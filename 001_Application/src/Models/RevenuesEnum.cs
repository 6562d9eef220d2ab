namespace Application.Models
{
    /// <summary>
    /// Revenue heads compared with a merchant's AgencyRevenueId to pick the demand notice
    /// procedure.
    /// </summary>
    public enum RevenuesEnum
    {
        PAYE = 1,
        CIT = 2,
        VAT = 3,
        WHT = 4,
        BETTING = 5,
        TET = 6
    }
}
