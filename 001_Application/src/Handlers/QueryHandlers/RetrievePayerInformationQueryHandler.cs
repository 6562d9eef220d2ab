/*
 * Retrieves one payer's information through the entity manager and returns it. The data is
 * replaced with null when the manager reports failure.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Application.Handlers.QueryHandlers
{
  public  class RetrievePayerInformationQueryHandler : IHandlerWrapper<RetrievePayerInformationQuery, RetrievePayerInformationResponse>
    {
        private readonly IEntityManager _entityManager;
       
        public RetrievePayerInformationQueryHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
           
        }

        public async Task<Response<RetrievePayerInformationResponse>> Handle(RetrievePayerInformationQuery request,
            CancellationToken cancellationToken)
        {
           
            // The query and cancellation token go straight to RetrievePayerInformationAsync, which
            // returns a wrapped result with its own flag and message.
            var payerDetails = await _entityManager.RetrievePayerInformationAsync(request, cancellationToken);

            // On failure the data is dropped, so callers cannot read a record next to Succeeded
            // false; on success the flag is set to true. On both paths a null message becomes an
            // empty string.
            if (!payerDetails.Succeeded)
            {
                return new Response<RetrievePayerInformationResponse>(null, false, payerDetails.Message ?? "");
            }

            return new Response<RetrievePayerInformationResponse>(payerDetails.Data, true, payerDetails.Message ?? "");
        }
    }
}
