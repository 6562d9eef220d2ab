/*
 * One payer row from a registration pull, with nullable type and activity codes and a nullable
 * creation date.
 */
namespace Application.Dtos
{
    public class RegistrationPullResponsePayes
    {
        public string TaxProfileReferenceNo { get; set; }
        public string UTIN { get; set; }
        public string TaxpayerTIN { get; set; }
        public string PayerName { get; set; }
        public string LocationAddress { get; set; }
        public int? TaxPayerTypeCode { get; set; }
        public string PaymentGroup { get; set; }
        public int? TaxActivityCode { get; set; }
        public DateTime? DateCreated { get; set; }
    }
}
