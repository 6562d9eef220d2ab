/*
 * Carries one business ownership type with its id, numeric code, name, description and merchant
 * code, an active flag, and fields naming who created and last updated it.
 */
namespace Application.Dtos
{
    public class BusinessOwnshipDto
    {
        public int BusinessOwnshipID { get; set; }
        public string BusinessOwnshipName { get; set; }
        public int BusinessOwnshipCode { get; set; }
        public string BusinessOwnshipDescription { get; set; }
        public string MerchantCode { get; set; }
        public bool? ActiveFlag { get; set; }
        public string CreatedBy { get; set; }
        public string LastUpdateId { get; set; }
        public DateTime? LastUpdateDate { get; set; }
    }
}
