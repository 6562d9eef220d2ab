/*
 * Looks payers up by MerchantCode and PayerIdentity and answers with the list wrapped in
 * RetrievePayerInformationResponse.
 */
using Application.Models;
using Application.Wrappers;

namespace Application.Queries
{
    public class RetrievePayerInformationQuery : IRequestWrapper<RetrievePayerInformationResponse>
    {
        public string MerchantCode { get; set; }
        public string PayerIdentity { get; set; }
    }
}
