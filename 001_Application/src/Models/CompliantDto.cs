using Domain.Entities;

namespace Application.Models
{
    /// <summary>
    /// A taxpayer joined with its telephone row.
    /// </summary>
    public class CompliantDto
    {
        public Taxpayer TaxPayer { get; set; }
        public Telephone Telephone { get; set; }
    }
}
