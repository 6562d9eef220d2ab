/*
 * Merges tax agents by passing the command to the entity manager's TaxAgentMerger. It returns a
 * Response<object> built from that result's message, or an empty string if the message is null,
 * and its success flag.
 */
using Application.Commands;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    public class TaxAgentMergerHandler : IHandlerWrapper<TaxAgentMergerCommand, object>
    {
        public TaxAgentMergerHandler(IEntityManager entityManager) 
        {
            _entityManager = entityManager;
        }

        private readonly IEntityManager _entityManager;

        public async Task<Response<object>> Handle(TaxAgentMergerCommand request, CancellationToken cancellationToken)
        {
            var response = await _entityManager.TaxAgentMerger(request, cancellationToken);
            return new Response<object>(response.Message ?? "", response.Succeeded);
        }
    }
}
