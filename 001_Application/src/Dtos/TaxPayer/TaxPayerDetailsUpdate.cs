/*
 * Holds one taxpayer TIN for the downloaded-record update command.
 */
namespace Application.Dtos.TaxPayer
{
    public class TaxPayerDetailsUpdate
    {
        public string TaxPayerTIN { get; set; }
    }
}
