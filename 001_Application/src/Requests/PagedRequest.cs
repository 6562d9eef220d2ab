/*
 * Base for paged queries; AllRecord is a flag that defaults to false.
 */
namespace Application.Requests
{
    public class PagedRequest
    {
        public bool AllRecord { get; set; }
    }
}
