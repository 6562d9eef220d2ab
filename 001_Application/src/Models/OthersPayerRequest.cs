/*
 * Carries a payer's name, title, JTBTIN, contact email, phone and address, the residence state and
 * LGA ids, and a platform code.
 */
namespace Application.Models
{
    public class OthersPayerRequest
    {
        public string PayerName { get; set; }
        public string Title { get; set; }
        public string JTBTIN { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhoneNo { get; set; }
        public string ContactAddress { get; set; }
        /// <summary>
        /// These ids are plain ints, so an unset value reads as 0.
        /// </summary>
        public int StateResidenceId { get; set; }
        public int LgaResidenceId { get; set; }
        public string PlatFormCode { get; set; }
    }
}
