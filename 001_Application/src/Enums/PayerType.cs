namespace Application.Enums
{
    /// <summary>
    /// Payer kind. Its number is the STIN type sent to docreateSTIN and stored in
    /// PayerDetails.PayerType. FENROTOR validation knows only Taxpayer and TaxAgent, so the
    /// other names that mean the same kind are aliases of those two values.
    /// </summary>
    public enum PayerType
    {
        Taxpayer = 1,
        TaxAgent = 2,
        Others = 3,
        Individual = Taxpayer,
        Personal = Taxpayer,
        Corporate = TaxAgent
    }
}
