/*
 * Wraps a list of PayerInfoDto rows and is the answer to RetrievePayerInformationQuery.
 */
using Application.Dtos;

namespace Application.Models
{
    public class RetrievePayerInformationResponse
    {
        public List<PayerInfoDto> payerCollectionDetails { get; set; }
    }
}
