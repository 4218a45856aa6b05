/*
 * Wraps the ad SDK behind static calls. The static constructor creates a top banner and an
 * interstitial once per run and starts loading both, unless IAPHelper.paidUser is already true.
 * Every public method checks that flag again, so ads stop after a purchase. Interstitials are also
 * limited to one per ten minutes through _lastShow, and each close starts a reload so the next one
 * is ready.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class ADController
{
    private static BannerView _adView;

    private static InterstitialAd _interstAd;

    private static Action _onVideoAdClose;

    private const string BANNER_ID = "YOUR_ADMOB_BANNER_UNIT_ID";

    private const string INTERST_ID = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

    /// <summary>
    /// Runs once, on first use of any member. If the player is a paid user at that moment, both ad
    /// objects stay null, and the null checks below turn the banner and interstitial show calls
    /// into no-ops.
    /// </summary>
    static ADController()
    {
        if (IAPHelper.paidUser)
        {
            return; // 用户已经支付过
        }

        if (_adView == null)
        {
            _adView = new BannerView(BANNER_ID, AdSize.Banner, AdPosition.Top);

            AdRequest.Builder requestBuilder = new AdRequest.Builder();
            AdRequest request = requestBuilder.Build();

            _adView.LoadAd(request);
        }

        if (_interstAd == null)
        {
            _interstAd = new InterstitialAd(INTERST_ID);
            AdRequest request = new AdRequest.Builder().Build();
            _interstAd.LoadAd(request);
            // Reloading on close keeps one interstitial queued; without it, IsLoaded would stay
            // false after the first show.
            _interstAd.OnAdClosed += (sender, e) =>
            {
                AdRequest request2 = new AdRequest.Builder().Build();
                _interstAd.LoadAd(request2);
            };
        }
    }

    /// <summary>
    /// Starts at DateTime.MinValue, so the first loaded interstitial always passes the ten-minute
    /// gap check.
    /// </summary>
    private static DateTime _lastShow;

    public static bool CanShowInterstAd
    {
        get
        {
            if (IAPHelper.paidUser)
            {
                return false;
            }

            return _interstAd.IsLoaded();
        }
    }

    public static void ShowBanner()
    {
        if (IAPHelper.paidUser)
        {
            return; // 用户已经支付过
        }

        if (_adView == null)
        {
            return;
        }

        _adView.Show();
    }

    public static void HideBanner()
    {
        if (_adView == null)
        {
            return;
        }

        _adView.Hide();
    }

    public static void ShowInterstitial()
    {
        if (IAPHelper.paidUser)
        {
            return; // 用户已经支付过
        }

        if (_interstAd == null)
        {
            return;
        }

        if (_interstAd.IsLoaded())
        {
            // Example: if an ad was shown at minute 0, a call at minute 5 is dropped and a call
            // after minute 10 shows one; a dropped call is not retried.
            if (DateTime.Now - _lastShow > TimeSpan.FromMinutes(10))
            {
                _interstAd.Show();
                _lastShow = DateTime.Now;
            }
        }
    }

    public static void TryShowInterestitial()
    {
        if (IAPHelper.paidUser)
        {
            return;
        }

        // This path shows nothing until the player has unlocked past level 1 and the current save
        // index is above 0.
        if (GameController.unlockLevel > 1 && GameController.currentSaveIndex > 0)
        {
            ADController.ShowInterstitial();
        }
    }

    public static void HideInterstitial()
    {
        if (IAPHelper.paidUser)
        {
            return; // 用户已经支付过
        }

        _interstAd.Destroy();
    }
}
