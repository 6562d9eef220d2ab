namespace Application.Models
{
    /// <summary>
    /// Employee dashboard card. The payer lists hold the projected rows of whichever compliance
    /// query produced them.
    /// </summary>
    public class EmployeeDashboardCardResponseDto
    {
        public IEnumerable<object> CompliantPayers { get; set; }
        public int CompliantPayersCount { get; set; }
        public IEnumerable<object> UncompliantPayers { get; set; }
        public IEnumerable<object> PayersDemandNotice { get; set; }
        public long FileSizeKiloBytes { get; set; }
    }
}
