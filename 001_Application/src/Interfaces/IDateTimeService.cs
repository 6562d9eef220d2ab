/*
 * Empty interface with no members.
 */
namespace Application.Interfaces
{
    public interface IDateTimeService
    {
    }
}
