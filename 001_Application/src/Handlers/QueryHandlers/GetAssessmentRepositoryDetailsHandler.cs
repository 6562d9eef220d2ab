/*
 * Answers an assessment repository query by passing it, with the cancellation token, to the
 * injected entity manager and rewrapping the outcome as a Response holding a single agent
 * transaction DTO rather than a list.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAssessmentRepositoryDetailsHandler :
    IHandlerWrapper<GetAssessmentRepositoryQuery, AgentTransactionDto>
{
    private readonly IEntityManager _entityManager;

    public GetAssessmentRepositoryDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<AgentTransactionDto>> Handle(GetAssessmentRepositoryQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAssessmentRepositoryDetailsAsync(request, cancellationToken);
        // Data, flag and message are copied unchanged, so a null data value or null message passes
        // through.
        return new Response<AgentTransactionDto>(response.Data, response.Succeeded, response.Message);
    }
}
