namespace Domain.Entities
{
    public class AssessmentMethod
    {
        public int AssessmentMethodId { get; set; }
        public string AssessmentMethodName { get; set; }
    }
}
