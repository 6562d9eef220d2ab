/*
 * Answers a query for local government areas by state id by passing it, with the cancellation
 * token, to the injected entity manager and turning the outcome into a Response holding a list of
 * LGA DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.QueryHandlers;

public class GetLgaListByStateIdHandler :
    IHandlerWrapper<GetLgaListByStateIdQuery, List<LgaDto>>
{
    private readonly IEntityManager _entityManager;

    public GetLgaListByStateIdHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<LgaDto>>> Handle(GetLgaListByStateIdQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetAllLgaListByStateIdAsync(request, cancellationToken);
        // A failure is rebuilt with null data and a false flag; a success keeps its data with an
        // explicit true flag, and either way a null message becomes an empty string.
        if (!response.Succeeded)
        {
            return new Response<List<LgaDto>>(null, false, response.Message ?? "");
        }
        return new Response<List<LgaDto>>(response.Data, true, response.Message ?? "");
    }
}
