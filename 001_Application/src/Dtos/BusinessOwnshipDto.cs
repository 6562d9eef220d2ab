namespace Application.Dtos
{
    public class BusinessOwnshipDto
    {
        public int BusinessOwnshipID { get; set; }
        /// <summary>
        /// No initializer, so the name is null until assigned.
        /// </summary>
        public string BusinessOwnshipName { get; set; }
    }
}
