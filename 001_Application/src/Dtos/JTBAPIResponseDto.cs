/*
 * Holds a payer lookup result: a success flag and one PayerDetails with name parts, a numeric
 * payer type, a response code and a list of SearchPayerResponseDto records.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class JTBAPIResponseDto
    {
        public bool Succeeded { get; set; }
        public PayerDetails Data { get; set; }
    }

    public class PayerDetails
    {
        public int PayerType { get; set; }
        public string First_Name { get; set; }
        public string Last_Name { get; set; }
        public string Middle_Name { get; set; }
        public string RegisteredName { get; set; }
        public List<SearchPayerResponseDto> TaxPayerRecords { get; set; }
        public string ResponseCode { get; set; }
    }

}
