/*
 * Holds paging figures that never change: the constructor sets the three values once, and
 * Response.Meta carries them.
 */
namespace Application.Models
{
    public class PaginationMetaData
    {
        public PaginationMetaData(int totalCount, int pageNumber, int limitPerPage)
        {
            TotalCount = totalCount;
            PageNumber = pageNumber;
            LimitPerPage = limitPerPage;
        }

        public int TotalCount { get; }
        public int PageNumber { get; }
        public int LimitPerPage { get; }
    }
}
