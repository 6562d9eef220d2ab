using Application.Enums;

namespace Application.Dtos
{
    /// <summary>
    /// Request to validate a FENROTOR TIN. IsFullValidation also checks the names against the
    /// register.
    /// </summary>
    public class ValidateFenrotorTinDto
    {
        public PayerType PayerType { get; set; }
        public string FENROTOR { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string OtherName { get; set; }
        public string OrganisationName { get; set; }
        public bool IsFullValidation { get; set; }
        public string AgentCode { get; set; }
    }
}
