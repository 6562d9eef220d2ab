/*
 * Checks for an existing taxpayer by email and phone number. The entity manager's
 * TaxPayerCheckResponse is returned unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    class GetTaxPayerDetailsHandler : IHandlerWrapper<GetTaxPayerDetailsQuery, TaxPayerCheckResponse>
    {
        private readonly IEntityManager _entityManager;

        public GetTaxPayerDetailsHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<TaxPayerCheckResponse>> Handle(GetTaxPayerDetailsQuery request, CancellationToken cancellationToken)
        {
          // Only Email and PhoneNo are read from the query. Both go, with the cancellation token,
          // to GetTaxPayerDetailsAsync, which decides the flag and message.
          return await _entityManager.GetTaxPayerDetailsAsync(request.Email, request.PhoneNo, cancellationToken);
        }
    }
}
