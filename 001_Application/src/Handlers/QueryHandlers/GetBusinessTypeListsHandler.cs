/*
 * Answers a business type list query by passing it, with the cancellation token, to the injected
 * entity manager and turning the outcome into a Response holding a list of business type DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers;

public class GetBusinessTypeListsHandler :
    IHandlerWrapper<GetBusinessTypeListsQuery, List<BusinessTypeDto>>
{
    private readonly IEntityManager _entityManager;

    public GetBusinessTypeListsHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<BusinessTypeDto>>> Handle(GetBusinessTypeListsQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetBusinessTypeListsAsync(request, cancellationToken);
        // A false flag yields null data whatever came back; a true flag keeps the data and sets
        // true explicitly, and either way a null message becomes an empty string.
        if (!response.Succeeded)
        {
            return new Response<List<BusinessTypeDto>>(null, false, response.Message ?? "");
        }
        return new Response<List<BusinessTypeDto>>(response.Data, true, response.Message ?? "");
    }
}
