/*
 * One payer search hit: first, last and middle names, employer name, address and tax payer
 * reference number.
 */
namespace Application.Dtos
{
    public class SearchPayerResponseDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string MiddleName { get; set; }
        public string EmployerName { get; set; }

        public string Address { get; set; }

        public string TaxPayerReferenceNo { get; set; }
    }

}
