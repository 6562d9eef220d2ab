namespace Application.Dtos
{
    /// <summary>
    /// Register answer to a name search: the matching taxpayer records.
    /// </summary>
    public class JTBAPIResponseList
    {
        public bool Succeeded { get; set; }
        public List<SearchPayerResponseDto> Data { get; set; }
    }
}
