/*
 * Looks a taxpayer up by Email and PhoneNo and answers with a TaxPayerCheckResponse.
 */
using Application.Models;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetTaxPayerDetailsQuery : IRequestWrapper<TaxPayerCheckResponse>
    {
        public string Email { get; set; }
        public string PhoneNo { get; set; }
    }
}
