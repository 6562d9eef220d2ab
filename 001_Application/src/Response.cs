using Application.Models;

namespace Application
{
    /// <summary>
    /// Envelope every handler and entity manager call answers with.
    /// </summary>
    public class Response<T>
    {
        public Response()
        {
        }

        public Response(T data = default, bool succeeded = true, string message = null)
        {
            Data = data;
            Succeeded = succeeded;
            Message = message;
        }

        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public List<string> Errors { get; set; }
        public T Data { get; set; }
        /// <summary>
        /// The entity manager's other name for the outcome: StatusId 1 is success, and
        /// StatusMessage is Message.
        /// </summary>
        public int StatusId { get; set { field = value; Succeeded = value == 1; } }
        public string StatusMessage { get => Message; set => Message = value; }
        public PaginationMetaData Meta { get; set; }

        public static Task<Response<T>> SuccessAsync(T data, string message = null)
        {
            return Task.FromResult(new Response<T>(data, true, message));
        }

        public static Task<Response<T>> FailAsync(string message)
        {
            return Task.FromResult(new Response<T>(default, false, message));
        }
    }
}
