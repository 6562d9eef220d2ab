namespace Application.Models
{
    /// <summary>
    /// One tax agent row of the external-party listing procedure.
    /// </summary>
    public class TaxAgentResult
    {
    }
}
