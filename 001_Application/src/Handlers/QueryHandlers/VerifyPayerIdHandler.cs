/*
 * Checks whether a payer id exists. The result is reported only through the success flag and a
 * message naming the id.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;

namespace Application.Handlers.QueryHandlers
{
    public class VerifyPayerIdHandler : IHandlerWrapper<VerifyPayerIdQuery, bool>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public VerifyPayerIdHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        public async Task<Response<bool>> Handle(VerifyPayerIdQuery request, CancellationToken cancellationToken)
        {
            // VerifyPayerIdAsync gives a plain bool, so the response is built here from that
            // value.
            var  verifyPayerId = await _entityManager.VerifyPayerIdAsync(request.PayerId);

            // For PayerId "P100", a false result gives "Verification Unsuccessful: P100" with
            // Succeeded false, and a true result gives "Verification Successful: P100". This
            // handler does not pass a Data value.
            if (!verifyPayerId)
                return new Response<bool>(message: $"Verification Unsuccessful: {request.PayerId}", succeeded: false);

            return new Response<bool>(message: $"Verification Successful: {request.PayerId}", succeeded: true);
          
        }
    }
}
