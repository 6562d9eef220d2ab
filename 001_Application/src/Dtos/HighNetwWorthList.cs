/*
 * Wraps a list of high net worth taxpayer records under Data.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class HighNetwWorthList
    {
        public List<HighNetworthExternalResponse> Data { get; set; }
    }
}
