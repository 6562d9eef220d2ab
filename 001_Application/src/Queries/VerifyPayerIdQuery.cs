/*
 * Checks whether PayerId exists and answers with a bool inside the Response envelope.
 */
using Application.Wrappers;

namespace Application.Queries
{
    public class VerifyPayerIdQuery : IRequestWrapper<bool>
    {
        public string PayerId { get; set; }
    }
}
