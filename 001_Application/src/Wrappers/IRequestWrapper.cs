using MediatR;

namespace Application.Wrappers
{
    /// <summary>
    /// The request side of <see cref="IHandlerWrapper{TRequest, TResponse}"/>: every command and
    /// query answers with a <see cref="Response{T}"/>.
    /// </summary>
    public interface IRequestWrapper<T> : IRequest<Response<T>>
    {
    }
}
