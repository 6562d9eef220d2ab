/*
 * Carries one payment together with its periodic normalisation detail: payer, revenue, raw and
 * formatted amount and date, period split, and created and modified tracking.
 */
using System;

namespace Application.Dtos
{
   public class NormalizationDTO
    {
        public string AgentUtin { get; set; }
        public string PayerName { get; set; }
        public string PaymentName { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string PaymentRefNumber { get; set; }
        public decimal? PaymentAmount { get; set; }
        /// <summary>
        /// The formatted strings sit beside PaymentAmount and PaymentDate but are not computed from
        /// them, so they can go stale when the raw values change.
        /// </summary>
        public string PaymentAmountFormated { get; set; }
        public string PaymentDateFormated { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public long PeriodicNormalisationId { get; set; }
       public long PeriodicNormalizationRequestDetailsId { get; set; }
        /// <summary>
        /// Non-nullable, unlike PaymentAmount, so an unset period amount reads as 0.
        /// </summary>
        public decimal PeriodAmount { get; set; } 
        public string Period { get; set; }
       public string CreatedBy { get; set; }
       public DateTime CreatedDate { get; set; }
        public long TraceVersionId { get; set; }
       public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

    }
}
