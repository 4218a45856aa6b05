// Stand-in for the Google Mobile Ads SDK types that src/GoogleMobileAds does not hold (namespace
// GoogleMobileAds.Api); the SDK is not available here. No ad is fetched: LoadAd makes an ad ready,
// Show logs it (an interstitial then closes), Hide and Destroy log. Calls are logged to stderr and
// kept in BannerView.Calls / InterstitialAd.Calls for tests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        readonly int width;
        readonly int height;

        AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return width + "x" + height;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    // Delivered through CustomNativeEventArgs; src reads nothing from it.
    public class CustomNativeTemplateAd
    {
    }

    // The stand-in's own: what BannerView and InterstitialAd share (each type keeps its own Calls).
    public abstract class Ad<T>
    {
        public static readonly List<string> Calls = new List<string>();

        protected readonly string adUnitId;
        protected bool loaded;

        protected Ad(string adUnitId, string settings)
        {
            this.adUnitId = adUnitId;
            Record("new " + typeof(T).Name + "(" + adUnitId + settings + ")");
        }

        protected void Record(string call)
        {
            Calls.Add(call);
            Debug.Log("GoogleMobileAds." + call);
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Record(typeof(T).Name + ".LoadAd(" + adUnitId + ")");
        }
    }

    public class BannerView : Ad<BannerView>
    {
        // AdPosition lives in the game's assembly (src/GoogleMobileAds), which this one can't
        // reference, so the position is taken as its enum value.
        public BannerView(string adUnitId, AdSize adSize, Enum position) : base(adUnitId, ", " + adSize + ", " + position)
        {
        }

        public void Show()
        {
            Record(loaded ? "BannerView.Show(" + adUnitId + ")" : "BannerView.Show(" + adUnitId + "): no ad loaded");
        }

        public void Hide()
        {
            Record("BannerView.Hide(" + adUnitId + ")");
        }
    }

    public class InterstitialAd : Ad<InterstitialAd>
    {
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) : base(adUnitId, "")
        {
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // An interstitial is used once: it is shown, the player closes it, and it must be loaded again.
        public void Show()
        {
            if (!loaded)
            {
                Record("InterstitialAd.Show(" + adUnitId + "): no ad loaded");
                return;
            }
            loaded = false;
            Record("InterstitialAd.Show(" + adUnitId + ")");
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        public void Destroy()
        {
            loaded = false;
            Record("InterstitialAd.Destroy(" + adUnitId + ")");
        }
    }
}
