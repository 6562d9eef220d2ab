namespace Application.Dtos.TaxAgent
{
    public class TaxAgentRegistrationRequestDto
    {
        public string OrganizationName { get; set; }
    }
}
