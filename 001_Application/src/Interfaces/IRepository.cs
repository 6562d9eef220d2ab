/*
 * Generic repository interface restricted to reference types.
 */
namespace Application.Interfaces
{
    public interface IRepository<T> where T : class
    {
    }
}
