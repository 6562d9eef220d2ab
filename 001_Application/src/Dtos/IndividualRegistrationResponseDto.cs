/*
 * Carries two identifiers for a registered individual: STin and taxpayer reference number.
 */
using Application.Wrappers;

namespace Application.Dtos
{
    public class IndividualRegistrationResponseDto
    {
        public string STin { get; set; }
        public string TaxPayerReferenceNumber { get; set; }

    }
}
