/*
 * Binds a MediatR handler to a request whose answer is Response<TResponse>.
 */
using MediatR;

namespace Application.Wrappers
{
    public interface IHandlerWrapper<TRequest, TResponse> : IRequestHandler<TRequest, Response<TResponse>>
        where TRequest : IRequestWrapper<TResponse>
    {
    }
}
