/*
 * Returns a list of payer information records for a query. The entity manager is awaited and the
 * response it builds is handed back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    public class RetrievePayerInformationListQueryHandler : IHandlerWrapper<RetrievePayerInformationListQuery, List<PayerInfoDto>>
    {
        private readonly IEntityManager _entityManager;

        public RetrievePayerInformationListQueryHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<PayerInfoDto>>> Handle(RetrievePayerInformationListQuery request, CancellationToken cancellationToken)
        {
            // RetrievePayerInformationListAsync decides the records, the success flag and the
            // message; the query and cancellation token are passed to it unchanged.
            return await _entityManager.RetrievePayerInformationListAsync(request, cancellationToken);
        }
    }
}
