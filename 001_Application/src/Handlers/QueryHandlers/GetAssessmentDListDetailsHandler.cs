using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

/// <summary>
/// Handles GetAssessmentListDetailsQuery. Data, flag and
/// message from the entity manager are rewrapped unchanged, so failures and null messages pass
/// through.
/// </summary>
public class GetAssessmentDListDetailsHandler :
    IHandlerWrapper<GetAssessmentListDetailsQuery, List<AssessmentDTO>>
{
    private readonly IEntityManager _entityManager;

    public GetAssessmentDListDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<AssessmentDTO>>> Handle(GetAssessmentListDetailsQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAssessmentListDetailsAsync(request, cancellationToken);
        return new Response<List<AssessmentDTO>>(response.Data, response.Succeeded, response.Message);
    }
}
