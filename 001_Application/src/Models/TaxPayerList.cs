namespace Application.Models
{
    /// <summary>
    /// One taxpayer row of the PDMS search procedure.
    /// </summary>
    public class TaxPayerList : TaxPayerResult
    {
    }
}
