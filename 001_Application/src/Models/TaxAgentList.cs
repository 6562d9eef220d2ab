namespace Application.Models
{
    /// <summary>
    /// One tax agent row of the PDMS search procedure.
    /// </summary>
    public class TaxAgentList : TaxAgentResult
    {
    }
}
