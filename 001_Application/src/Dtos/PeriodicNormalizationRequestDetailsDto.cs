/*
 * Holds one audit row for a periodic normalisation request detail: payment reference, period
 * amount and period, payer UTIN, and created, modified and deleted tracking.
 */
using System;

namespace Application.Dtos
{
    public class PeriodicNormalizationRequestDetailsDto
    {
       
            public long PeriodicNormalisationAuditId { get; set; }

            public long PeriodicNormalizationRequestDetailsId { get; set; }
            public long PeriodicNormalisationId { get; set; }
            public string PaymentRefNumber { get; set; }
            public decimal PeriodAmount { get; set; }
            public string Period { get; set; }
            public string PayerUtin { get; set; }
            public string CreatedBy { get; set; }
            public DateTime? CreatedDate { get; set; }
            public long TraceVersionId { get; set; }
            /// <summary>
            /// IsDeleted is bool?, so null, false and true are distinct; DeletedBy and DeletedDate
            /// are set separately and are not checked against it.
            /// </summary>
            public bool? IsDeleted { get; set; }

            public string DeletedBy { get; set; }
            public DateTime? DeletedDate { get; set; }

            public string ModifiedBy { get; set; }
            public DateTime? ModifiedDate { get; set; }
       
    }
}
