/*
 * Revenue office row, with its code, its group code, the merchant code and who last updated it and
 * when; the date is nullable.
 */
namespace Application.Dtos.TaxAgent
{
    public class RevenueOfficeListDto
    {
        public string RevenueOfficeCode { get; set; }
        public string RevenueOfficeName { get; set; }
        public string OfficeGroupCode { get; set; }
        public string ContactAddress { get; set; }
        public string MerchantCode { get; set; }
        public string LastUpdateId { get; set; }
        public DateTime? LastUpdateDate { get; set; }
    }
}
