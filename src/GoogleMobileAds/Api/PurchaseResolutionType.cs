/*
 * Outcomes an in-app purchase can be recorded with; Failure is the default value.
 */
namespace GoogleMobileAds.Api
{
    // Specifies the resolution result of an in-app purchase.
    public enum PurchaseResolutionType
    {
        Failure,
        Success,
        Cancelled,
        InvalidProduct
    }
}
