/*
 * Parameterless request answered with TaxPayerTemp entities of pending registrations.
 */
using Application.Wrappers;
using Domain.Entities;

namespace Application.Queries
{
    public class GetPendingTaxPayerRegistrationQuery : IRequestWrapper<List<TaxPayerTemp>>
    {
    }
}
