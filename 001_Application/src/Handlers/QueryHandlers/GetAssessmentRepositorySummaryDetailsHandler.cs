/*
 * Answers an assessment repository summary query by passing it, with the cancellation token, to
 * the injected entity manager and rewrapping the outcome as a Response holding a list of agent
 * transaction DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetAssessmentRepositorySummaryDetailsHandler :
    IHandlerWrapper<GetAssessmentRepositorySummaryQuery, List<AgentTransactionDto>>
{
    private readonly IEntityManager _entityManager;

    public GetAssessmentRepositorySummaryDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<AgentTransactionDto>>> Handle(GetAssessmentRepositorySummaryQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAssessmentRepositorySummaryDetailsAsync(request, cancellationToken);
        // No branch on the flag: whatever data, success value and message come back are copied
        // into the new Response as they are, nulls included.
        return new Response<List<AgentTransactionDto>>(response.Data, response.Succeeded, response.Message);
    }
}
