namespace Application.Requests
{
    /// <summary>
    /// Grid paging, sorting and search criteria sent by the PDMS downloads.
    /// </summary>
    public class PagedSearchRequest
    {
        public int skip { get; set; }
        public int take { get; set; }
        public string field { get; set; }
        public string ascending { get; set; }
        public List<SearchFilter> search { get; set; }
    }
}
