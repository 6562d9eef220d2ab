/*
 * Unmaps a branch tax agent through the entity manager's UnMapBranchTaxAgent. It returns a
 * Response<object> with only the resulting message and success flag. A null message becomes an
 * empty string, and any data returned is not passed on.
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
    public class UnMapTaxAgentHandler : IHandlerWrapper<UnMapTaxAgentCommand, object>
    {
        public UnMapTaxAgentHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public async Task<Response<object>> Handle(UnMapTaxAgentCommand request, CancellationToken cancellationToken)
        {
            var response = await _entityManager.UnMapBranchTaxAgent(request, cancellationToken);
            return new Response<object>(response.Message ?? "", response.Succeeded);
        }
    }
}
