/*
 * Holds the fields of a tax agent registration: corporate name, abbreviation, RC number, TIN and
 * registration type, optional business type, ownership and revenue office ids, branch and
 * addresses, contact person, and the channel, platform and creator.
 */
namespace Application.Models
{
    public class RegisterAgentParameters
    {
        public int AdhocRegID { get; set; }
        public string CorporateName { get; set; }
        public string AbrevName { get; set; }
        public string RccNo { get; set; }
        public string FENROTORTin { get; set; }
        public string RegTypeCode { get; set; }
        /// <summary>
        /// These three ids are nullable, so null marks an unset choice, while the plain int
        /// AdhocRegID defaults to 0.
        /// </summary>
        public int? BusinessTypeId { get; set; }
        public int? BusinesOwnerShipID { get; set; }
        public int? RevenueOfficeID { get; set; }
        public string BranchName { get; set; }
        public string CompanyAddress { get; set; }
        public string PostalAddress { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhoneNo { get; set; }
        public string Designation { get; set; }
        public string ChannelCode { get; set; }
        public string PlatFormName { get; set; }
        public string CreatedBy { get; set; }
    }
}
