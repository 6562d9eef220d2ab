/*
 * Pairs a registration type code with its display name.
 */
namespace Application.Dtos
{
    public class PayerTypesDto
    {
        public string RegTypeCode { get; set; }
        public string RegName { get; set; }
    }
}
