/*
 * Pairs a main and a compare tax agent, each given by reference number and TIN, with the creator
 * and one payment's reference, date, amount, payer and assessment reference.
 */
using System;

namespace Application.Dtos
{
    public class TaxAgentCleanUpDto
    {
        public string TaxAgentMainReferenceNumber { get; set; }
        public string TaxAgentMainTIN { get; set; }

        public string TaxAgentCompareReferenceNumber { get; set; }

        public string TaxAgentCompareTIN { get; set; }
        public string CreatedBy { get; set; }

        public string PaymentRefNumber { get; set; }
        public DateTime? PaymentDate { get; set; }
        public decimal? Amount { get; set; }
        public string PayerName { get; set; }

        public string AssessmentRefNo { get; set; }
    }
}
