namespace Application.Models
{
    /// <summary>
    /// One taxpayer row of the external-party listing procedure.
    /// </summary>
    public class TaxPayerResult
    {
    }
}
