/*
 * Takes the same inputs as RetrievePayerInformationQuery but answers with a bare PayerInfoDto
 * list.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class RetrievePayerInformationListQuery : IRequestWrapper<List<PayerInfoDto>>
    {
        public string MerchantCode { get; set; }
        public string PayerIdentity { get; set; }
    }
}
