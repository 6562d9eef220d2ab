/*
 * Looks up a payer by id and returns its PayerInfoDto. A null result from the entity manager is
 * taken to mean that no payer was found.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System;
using Application.Dtos;

namespace Application.Handlers.QueryHandlers
{
  public class GetPayerIdDetailsHandler : IHandlerWrapper<GetPayerIdDetailsQuery, PayerInfoDto>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetPayerIdDetailsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        public async Task<Response<PayerInfoDto>> Handle(GetPayerIdDetailsQuery request, CancellationToken cancellationToken)
        {
            
            // The manager returns the DTO itself rather than a wrapped result, so the success flag
            // and message are derived here.
            var  payerDetails = await _entityManager.GetPayerIdDetailsAsync(request.PayerId);

            // When nothing is found, PayerId "P100" yields "Payer Details Not Found For : P100"
            // with Succeeded false, and the null result is passed as the data.
            if (payerDetails is null)
                return new Response<PayerInfoDto>(payerDetails, false, $"Payer Details Not Found For : {request.PayerId}");

            // A found payer with id "P100" gives "Payer Details Found For : P100" with Succeeded
            // true and the DTO as data.
            return new Response<PayerInfoDto>(payerDetails, true, $"Payer Details Found For : {request.PayerId}");
          
        }
    }
}
