/*
 * Searches tax agent records. AutoMapper maps the command into SearchParameters, the entity
 * manager runs the search, and a successful response is returned untouched.
 */
using Application.Commands;
using Application.Dtos;
using Application.Dtos.TaxAgent;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    public class SearchAgentRecordHandler : IHandlerWrapper<SearchAgentRecordCommand, ViewTaxAgentDto>
    {
        public SearchAgentRecordHandler(IEntityManager entityManager, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public async Task<Response<ViewTaxAgentDto>> Handle(SearchAgentRecordCommand request, CancellationToken cancellationToken)
        {
            SearchParameters searchParameters = _mapper.Map<SearchParameters>(request);
            Response<ViewTaxAgentDto> result = await _entityManager.SearchAgentRecordAsync(searchParameters);

            // On failure a new response is built with the Errors property interpolated into
            // "Unsuccessful: ...", so the failed search's data and message are replaced.
            if (!result.Succeeded)
            {
                return new Response<ViewTaxAgentDto>(message: $"Unsuccessful: {result.Errors}", succeeded: false);
            }
            return result;
        }
    }
}
