/*
 * Asks to validate a FENROTOR TIN against the given names. It has the fields of
 * ValidateFenrotorTinDto except IsFullValidation and AgentCode, and its result is a PayerDetails.
 */
using Application.Dtos;
using Application.Enums;
using Application.Wrappers;

namespace Application.Commands
{
    public class ValidateFENROTORCommand : IRequestWrapper<PayerDetails>
    {
        public PayerType PayerType { get; set; }
        public string FENROTOR { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string OtherName { get; set; }
        public string OrganisationName { get; set; }
    }
}
