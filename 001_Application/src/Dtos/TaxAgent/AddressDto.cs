/*
 * Address parts of a tax agent; AddressId is null for an address that has no id yet.
 */
namespace Application.Dtos.TaxAgent
{
    public class AddressDto
    {
        public int? AddressId { get; set; }
        public string Building { get; set; }
        public string StreetName { get; set; }
        public string Floor { get; set; }
        public string Area { get; set; }
        public string Landmark { get; set; }
    }
}
