using GoogleMobileAds.Api;

using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Interface for classes that listen to ad loader events.
    /// </summary>
    internal interface IAdLoaderClient
    {
        /// <summary>
        /// Triggered when an ad fails to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Triggered when a native custom ad template is loaded.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Loads an ad.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}
