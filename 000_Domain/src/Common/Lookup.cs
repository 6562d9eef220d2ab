using System.ComponentModel.DataAnnotations;

namespace Domain.Common
{
    /// <summary>
    /// Lookup codes used by registration. The display description of TINApplicationType is the
    /// name of the registration type that applies for a TIN.
    /// </summary>
    public enum Lookup
    {
        BusinessOwner,
        [Display(Description = "IndRetailerWithNoTIN")]
        TINApplicationType
    }
}
