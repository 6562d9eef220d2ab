/*
 * Requests the single PayerInfoDto of the payer identified by PayerId.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetPayerIdDetailsQuery : IRequestWrapper<PayerInfoDto>
    {
        public string PayerId { get; set; }
    }
}
