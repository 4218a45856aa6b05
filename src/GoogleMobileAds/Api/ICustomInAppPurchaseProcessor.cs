namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Listener that handles in-app purchase purchase events.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// Processes an in-app purchase purchase.
        /// </summary>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
