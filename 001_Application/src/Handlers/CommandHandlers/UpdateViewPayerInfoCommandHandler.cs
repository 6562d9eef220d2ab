/*
 * Updates self-service payer information through the entity manager and returns its MessageClass
 * response unchanged.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Wrappers;
using Domain.Entities;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.CommandHandlers
{
    public class UpdateViewPayerInfoCommandHandler : IHandlerWrapper<UpdateViewPayerInfoCommand, MessageClass>
    {
        public UpdateViewPayerInfoCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        private readonly IEntityManager _entityManager;

        public async Task<Response<MessageClass>> Handle(UpdateViewPayerInfoCommand request, CancellationToken cancellationToken)
        {
            // A null command gets a failed response with null data instead of being passed on, so
            // the entity manager always receives a non-null request.
            if (request == null)
                return new Response<MessageClass>(data: null, succeeded: false, message: $"The request body is null");

            return await _entityManager.UpdateSelfServicePayerInfo(request, cancellationToken);
        }
    }
}
