/*
 * Handles the command to map a tax agent by delegating to the entity manager's CreateAgentMapping,
 * then rebuilds a Response<object> from the result.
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
    public class CreateTaxAgentMappingHandler : IHandlerWrapper<CreateTaxAgentMappingCommand, object>
    {
        public CreateTaxAgentMappingHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public async Task<Response<object>> Handle(CreateTaxAgentMappingCommand request, CancellationToken cancellationToken)
        {
            var response = await _entityManager.CreateAgentMapping(request, cancellationToken);
            // Only the message and success flag are carried over, with a null message replaced by
            // an empty string.
            return new Response<object>(response.Message ?? "", response.Succeeded);
        }
    }
}
