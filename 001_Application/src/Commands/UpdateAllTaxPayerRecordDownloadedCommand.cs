/*
 * Carries the TINs of taxpayer records to mark as downloaded;
 * UpdateAllTaxPayerRecordDownloadedHandler rejects it when the list is empty.
 */
using Application.Dtos.TaxPayer;
using Application.Models;
using Application.Wrappers;

namespace Application.Commands
{
    public class UpdateAllTaxPayerRecordDownloadedCommand : IRequestWrapper<UpdateAllPayerResponse>
    {
        public List<TaxPayerDetailsUpdate> collectionReportUpdateDetails { get; set; }
    }
}
