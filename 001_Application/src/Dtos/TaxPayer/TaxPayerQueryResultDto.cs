/*
 * Taxpayer query row that carries the payer's identifiers, its status and type codes, change
 * codes, workflow flags and the identifiers of its parent.
 */
namespace Application.Dtos.TaxPayer
{
    public class TaxPayerQueryResultDto
    {
        public string PayerUtin { get; set; }
        public string Rin { get; set; }
        public string Tin { get; set; }
        public int? TaxpayerTypeCode { get; set; }
        public int? TaxpayerStatusCode { get; set; }
        public string MerchantCode { get; set; }
        public string PayerName { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string OtherName { get; set; }
        public string LocationAddress { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public DateTime? DateCreated { get; set; }
        /// <summary>
        /// The bool flags are nullable, so null means the query returned no value, which is not the
        /// same as false.
        /// </summary>
        public bool? IsprofilingReview { get; set; }
        /// <summary>
        /// OldChangeCode and NewChangeCode are plain strings next to LastChangeDate, and this class
        /// does not relate them to each other.
        /// </summary>
        public string OldChangeCode { get; set; }
        public string NewChangeCode { get; set; }
        public DateTime? LastChangeDate { get; set; }
        public bool? Isparent { get; set; }
        public bool? IsAttendentTo { get; set; }
        public bool? IsPrimary { get; set; }
        public string Department { get; set; }
        public string UserName { get; set; }
        public string Designation { get; set; }
        public bool? Isrequestflow { get; set; }
        public bool? Isrequestflow2 { get; set; }
        public bool? IsPayerGroup { get; set; }
        public string PayerGroupCode { get; set; }
        public string ChannelCode { get; set; }
        /// <summary>
        /// ParentUtin, ParentRin and ParentTin give the parent record's identifiers in the same
        /// three forms as PayerUtin, Rin and Tin.
        /// </summary>
        public string ParentUtin { get; set; }
        public string ParentRin { get; set; }
        public string ParentTin { get; set; }
    }
}
