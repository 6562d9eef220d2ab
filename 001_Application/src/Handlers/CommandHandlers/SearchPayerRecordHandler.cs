/*
 * Searches payer records. AutoMapper maps the command into SearchParameters, and the entity
 * manager's GetSearchPayerRecordAsync runs the search. A successful Response<ViewTaxPayerDto>
 * comes back unchanged.
 */
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;


namespace Application.Handlers.CommandHandlers
{
    public class SearchPayerRecordHandler : IHandlerWrapper<SearchPayerRecordCommand, ViewTaxPayerDto>
    {
        public SearchPayerRecordHandler(IEntityManager entityManager, ICorporateRegistrationRepository iCorporateRegistrationRepository, IMapper mapper)
        {
            _entityManager = entityManager;
            _mapper = mapper;
        }

        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public async Task<Response<ViewTaxPayerDto>> Handle(SearchPayerRecordCommand request, CancellationToken cancellationToken)
        {
            SearchParameters searchParameters = _mapper.Map<SearchParameters>(request);
            Response<ViewTaxPayerDto> result = await _entityManager.GetSearchPayerRecordAsync(searchParameters);

            // On failure a new response is built with the Errors property interpolated after
            // "Unsuccessful: ", and no payer data is kept.
            if (!result.Succeeded)
            {
                return new Response<ViewTaxPayerDto>(message: $"Unsuccessful: {result.Errors}", succeeded: false);
            }

            return result;
        }
    }
}
