namespace Application.Dtos
{
    /// <summary>
    /// Outcome of an employee registration step; Valid is 0 when it failed.
    /// </summary>
    public class EmployeeCreatedReturnDto
    {
        public int Valid { get; set; }
        public string Message { get; set; }
    }
}
