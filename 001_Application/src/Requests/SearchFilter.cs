namespace Application.Requests
{
    /// <summary>
    /// One search criterion: the grid field name and the value searched for.
    /// </summary>
    public class SearchFilter
    {
        public string SearchField { get; set; }
        public string SearchParameter { get; set; }
    }
}
