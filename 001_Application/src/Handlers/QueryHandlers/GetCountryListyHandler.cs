/*
 * Passes the country list query and cancellation token to the injected entity manager and rewraps
 * the outcome as a Response holding a list of country DTOs.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;

namespace Application.Handlers.QueryHandlers;

/// <summary>
/// Handles GetCountryListQuery.
/// </summary>
public class GetCountryListyHandler :
    IHandlerWrapper<GetCountryListQuery, List<CountryDto>>
{
    private readonly IEntityManager _entityManager;

    public GetCountryListyHandler(IEntityManager entityManager)
    {
        _entityManager = entityManager;
    }

    public async Task<Response<List<CountryDto>>> Handle(GetCountryListQuery request, CancellationToken cancellationToken)
    {
        var response = await _entityManager.GetCountryListAsync(request, cancellationToken);
        // The success flag and data are copied whatever their values, so a failure keeps its data;
        // only the message is defaulted, a null message becoming an empty string.
        return new Response<List<CountryDto>>(response.Data, response.Succeeded, response.Message ?? "");
    }
}
