namespace Domain.Entities
{
    public class ClassOfEmployees
    {
        public int ClassOfEmployeesId { get; set; }
    }
}
