/*
 * Answers an agent normalization query by passing it, with the cancellation token, to the injected
 * entity manager and rewrapping the outcome as a Response holding a list of normalization DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAgentNormalizationDetailsHandler :
    IHandlerWrapper<GetAgentNormalizationQuery, List<NormalizationDTO>>
{
    private readonly IEntityManager _entityManager;

    public GetAgentNormalizationDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<NormalizationDTO>>> Handle(GetAgentNormalizationQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAgentNormalizationDetailsAsync(request, cancellationToken);
        // The flag decides nothing in this handler; data, flag and message are copied straight
        // across, so a null message is not replaced.
        return new Response<List<NormalizationDTO>>(response.Data, response.Succeeded, response.Message);
    }
}
