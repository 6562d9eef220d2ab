/*
 * Parameterless request answered with an IQueryable of Taxpayer entities.
 */
using Application.Wrappers;
using Domain.Entities;

namespace Application.Queries
{
    public class GetTaxPayerRegistrationQuery : IRequestWrapper<IQueryable<Taxpayer>>
    {
    }
}
