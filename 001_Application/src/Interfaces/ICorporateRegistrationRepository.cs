/*
 * Empty repository marker interface.
 */
namespace Application.Interfaces
{
    public interface ICorporateRegistrationRepository
    {
    }
}
