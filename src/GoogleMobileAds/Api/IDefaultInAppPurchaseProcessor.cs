using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Listener called when an in-app purchase is completed.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// Processed an in-app purchase.
        /// </summary>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Determines if the in-app purchase is valid.
        /// </summary>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Gets the RSA PublicKey for your Android app from the Google Play Developer Console.
        /// </summary>
        string AndroidPublicKey { get; }
    }
}
