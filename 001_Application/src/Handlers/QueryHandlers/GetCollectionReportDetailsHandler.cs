/*
 * Answers a collection report query by passing it, with the cancellation token, to the injected
 * entity manager and rewrapping the outcome as a Response holding a single agent transaction DTO.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

public class GetCollectionReportDetailsHandler :
    IHandlerWrapper<GetCollectionReportQuery, AgentTransactionDto>
{
    private readonly IEntityManager _entityManager;

    public GetCollectionReportDetailsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<AgentTransactionDto>> Handle(GetCollectionReportQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetCollectionReportDetailsAsync(request, cancellationToken);
        // Data, flag and message are copied unchanged, so neither a failure nor a null message is
        // altered here.
        return new Response<AgentTransactionDto>(response.Data, response.Succeeded, response.Message);
    }
}
