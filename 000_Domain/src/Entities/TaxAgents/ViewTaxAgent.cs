namespace Domain.Entities.TaxAgents
{
    /// <summary>
    /// A row of the dbo.ViewTaxAgent view, read through Dapper.
    /// </summary>
    public class ViewTaxAgent
    {
        public string TaxAgentTIN { get; set; }
        public string MerchantCode { get; set; }
        public bool? IsParent { get; set; }
        public string ParentTaxAgentTIN { get; set; }
    }
}
