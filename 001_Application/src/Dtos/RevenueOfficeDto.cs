/*
 * Describes one revenue office: a nullable id, code, name, address, telephone, email and an
 * optional merchant id.
 */
namespace Application.Dtos
{
    public class RevenueOfficeDto
    {
        public long? RevenueOfficeId { get; set; }
        public string RevenueOfficeCode { get; set; }
        public string RevenueOfficeName { get; set; }
        public string RevenueOfficeAddress { get; set; }
        public string RevenueOfficeTelephone { get; set; }
        public string RevenueOfficeEmailAddress { get; set; }
        public int? MerchantId { get; set; }
    }
}
