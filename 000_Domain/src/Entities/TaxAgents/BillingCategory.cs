namespace Domain.Entities.TaxAgents
{
    public enum BillingCategory
    {
        TaxAgent
    }
}
