namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Provides access to an in-app purchase.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Gets the in-app purchase product id.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Finishes the purchase. This must be executed after the purchase has
        /// been resolved.
        /// </summary>
        void FinishPurchase();
    }
}
