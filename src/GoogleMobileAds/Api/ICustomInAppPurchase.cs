namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Provides access to a custom in-app purchase.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the in-app purchase product ID.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Records the resolution result of the purchase. This must be executed after the purchase has
        /// been resolved.
        /// </summary>
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
