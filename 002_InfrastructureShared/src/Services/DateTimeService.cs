/*
 * Registered in Program as the transient IDateTimeService; declares no members itself.
 */
using Application.Interfaces;

namespace Infrastructure.Shared.Services
{
    public class DateTimeService : IDateTimeService
    {
    }
}
