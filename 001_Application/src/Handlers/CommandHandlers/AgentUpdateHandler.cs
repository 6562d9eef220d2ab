/*
 * Updates an agent's details through the entity manager. It then turns the result into a string
 * response that carries only the outcome message and the success flag.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using MediatR;

namespace Application.Handlers.CommandHandlers
{
    public class AgentUpdateHandler:IHandlerWrapper<AgentUpdateCommand, string>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public AgentUpdateHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }
        /// <summary>
        /// The command itself goes to UpdateAgentDetailsAsync rather than a mapped copy, so the
        /// manager sees every field the caller sent.
        /// </summary>
        public async Task<Response<string>> Handle(AgentUpdateCommand request, CancellationToken cancellationToken)
        {
           var updateResult = await _entityManager.UpdateAgentDetailsAsync(request, cancellationToken);
           
            // Whether or not the update succeeded, the response echoes the manager's flag and
            // message, with a null message turned into an empty string.
            if (!updateResult.Succeeded)
            {
                return new Response<string>(updateResult.Message??"", updateResult.Succeeded);
            }
            
            return new Response<string>(updateResult.Message??"", updateResult.Succeeded);

        }
    }
}
