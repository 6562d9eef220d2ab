/*
 * Carries the TINs of tax agent records to mark as downloaded; its result is an
 * UpdateAllPayerResponse.
 */
using Application.Dtos.TaxAgent;
using Application.Models;
using Application.Wrappers;

namespace Application.Commands
{
    public class UpdateAllTaxAgentRecordDownloadedCommand : IRequestWrapper<UpdateAllPayerResponse>
    {
        public List<TaxAgentDetailsUpdate> collectionReportUpdateDetails { get; set; }
    }
}
