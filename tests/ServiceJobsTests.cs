using System;
using System.IO;
using System.Linq;
using cn.sharesdk.unity3d;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Store, ads, sign-in, sharing and analytics in the Main scene the host builds (MainScene). Where the game hides the button that
// leads there, the test makes the call that button would make.
[Collection("game")]
public class ServiceJobsTests
{
    public ServiceJobsTests() { MainScene.Ensure(); }

    static Screen Look()
    {
        var w = new StringWriter();
        w.WriteLine("== look");
        Player.PrintScreen(w);
        return Screen.Parse(w.ToString())[0];
    }

    static void Tap(params string[] parts)
    {
        Assert.True(Player.Tap(Look().Find(parts)));
        Player.RunFor(0.5f);
    }

    [Fact]
    public void RemoveAdsShowsPricePurchaseFailsAndRestoreFindsNothing()
    {
        UISceneManager.current.ToPage("PageNoAD");
        Player.RunFor(1);
        Assert.Equal("Remove ads\\n$0.01", Look().Text("PageNoAD/Dialog/Go/Text"));
        Assert.False(Look().Has("PageNoAD/Dialog/Owned"));
        Tap("PageNoAD/Dialog/Go [button]");
        Assert.Equal("PageDialog", UISceneManager.current.currentPageID);
        Assert.Equal("Purchase failed.", Look().Text("PageDialog/Text"));
        Assert.False(IAPHelper.paidUser);
        Tap("PageDialog/OK [button]");
        Tap("PageNoAD/Dialog/Recover [button]");
        Assert.Equal("PageNoAD", UISceneManager.current.currentPageID);
        Assert.False(LoadingView.Instance.gameObject.activeSelf);
        Assert.False(IAPHelper.Instance.FindProduct("removead").hasReceipt);
        Assert.False(IAPHelper.paidUser);
        UISceneManager.current.Back();
    }

    [Fact]
    public void AdsShowBannerAndOneInterstitialPastLevelOneUntilPaid()
    {
        Func<int> shown = () => InterstitialAd.Calls.Count(c => c == "InterstitialAd.Show(YOUR_ADMOB_INTERSTITIAL_UNIT_ID)");
        Assert.Contains("BannerView.Show(YOUR_ADMOB_BANNER_UNIT_ID)", BannerView.Calls);
        var unlock = GameController.unlockLevel;
        try
        {
            var before = shown();
            GameController.LoadSave(0);
            ADController.TryShowInterestitial();
            GameController.unlockLevel = 2;
            ADController.TryShowInterestitial();
            Assert.Equal(before, shown());
            GameController.LoadSave(1);
            ADController.TryShowInterestitial();
            ADController.TryShowInterestitial();
            Assert.Equal(1, shown()); // one in ten minutes: this run's only one

            // A purchase on a store of its own (the game's store keeps no receipt for the other tests).
            StandardPurchasingModule.testPurchasesSucceed = true;
            new IAPHelper().LaunchProduct("removead");
            Assert.True(IAPHelper.paidUser);
            Assert.Equal("BannerView.Hide(YOUR_ADMOB_BANNER_UNIT_ID)", BannerView.Calls.Last());
            var calls = BannerView.Calls.Count + InterstitialAd.Calls.Count;
            ADController.ShowBanner();
            ADController.ShowInterstitial();
            ADController.TryShowInterestitial();
            Assert.False(ADController.CanShowInterstAd);
            Assert.Equal(calls, BannerView.Calls.Count + InterstitialAd.Calls.Count);
        }
        finally
        {
            StandardPurchasingModule.testPurchasesSucceed = false;
            IAPHelper.paidUser = false;
            GameController.unlockLevel = unlock;
            if (UISceneManager.current.currentPageID == "PageDialog") UISceneManager.current.Back();
        }
    }

    [Fact]
    public void GameCenterSignInIsRefusedAndNothingIsPosted()
    {
        var err = Console.Error;
        var log = new StringWriter();
        bool? posted = null;
        Console.SetError(log);
        try
        {
            // GameCenterButton hides itself; its click is what a tap would do.
            UISceneManager.current.FindUIByName("PageMenu").transform.Find("GameCenter").GetComponent<Button>().onClick.Invoke();
            SocialExt.AuthenticatePostScore(7, "grp.Klotski_TotalPass", true, ok => posted = ok);
            SocialExt.AuthenticateToLeaderboard();
        }
        finally
        {
            Console.SetError(err);
        }
        Assert.Equal(false, posted);
        var lines = log.ToString().Split('\n');
        Assert.Equal(3, lines.Count(l => l.StartsWith("Social: sign-in refused")));
        Assert.DoesNotContain(lines, l => l.StartsWith("Social: score") || l.StartsWith("Social: ShowLeaderboardUI"));
    }

    [Fact]
    public void SharingHandsContentAndScreenshotToShareSDK()
    {
        const string url = "https://itunes.apple.com/app/idAPP_STORE_ID_FREE";
        var screenshot = Application.persistentDataPath + "/screenshot.png";
        var root = UISceneManager.current.gameObject;
        var sdk = root.GetComponent<ShareSDK>();
        var share = root.GetComponent<ShareBehaviour>();
        var endPage = UISceneManager.current.FindUIByName("PageEnd").gameObject;
        sdk.requests.Clear();

        // The menu's invite button (hidden by PageMenu) calls this.
        share.InviteFriends();
        Assert.Equal(new[] { PlatformType.Twitter, PlatformType.Facebook }, sdk.requests.Select(r => r.platform));
        Assert.Equal("Come and play this sliding block puzzle with me!==>" + url, sdk.requests[0].content.text);
        Assert.Equal(url, sdk.requests[1].content.url);

        // PageMain's share button (hidden) calls this after a level passes.
        sdk.requests.Clear();
        share.ShareToAll(12, "Crossing", true);
        Player.RunFor(1.5f);
        Assert.Equal(new[] { PlatformType.SinaWeibo, PlatformType.Twitter, PlatformType.Facebook, PlatformType.WeChat, PlatformType.WeChatMoments },
            sdk.requests.Select(r => r.platform));
        Assert.True(File.Exists(screenshot));
        Assert.All(sdk.requests, r => Assert.Equal(screenshot, r.content.imagePath));
        Assert.Equal("I solved Crossing in 12 steps. Can you do better?==>" + url, sdk.requests[0].content.text);
        var wechat = sdk.requests[3].content;
        Assert.Equal(ContentType.WebPage, wechat.shareType);
        Assert.Equal(url, wechat.url);
        Assert.Equal("I solved Crossing in 12 steps. Can you do better?", wechat.text);
        Assert.Equal("Can you solve Crossing?", wechat.title);

        // A ShareBoard button shares the current level to one platform. The board hides itself once the end page
        // shows, keeping the buttons of this language; the test makes the call a tap would.
        sdk.requests.Clear();
        GameController.LoadSave(0);
        UISceneManager.current.ToPage("PageEnd");
        Player.RunFor(1);
        var board = endPage.transform.Find("ShareBoard").GetComponent<ShareBoard>();
        Assert.False(board.gameObject.activeSelf);
        Assert.Equal(new[] { false, false, false, true, true }, board.chineseVersion.Concat(board.otherVersion).Select(b => b.gameObject.activeSelf));
        board.otherVersion[1].onClick.Invoke();
        Player.RunFor(1.5f);
        UISceneManager.current.Back();
        var r1 = Assert.Single(sdk.requests);
        Assert.Equal("ShowShareContentEditor", r1.method);
        Assert.Equal(PlatformType.Facebook, r1.platform);
        Assert.Equal(ContentType.Image, r1.content.shareType);
        Assert.Equal("", r1.content.text);
        Assert.Equal(screenshot, r1.content.imagePath);
    }

    // UmengManager from Main on (its first report carries the key), the resume the engine sends at start, the phone going to the background and
    // back (the interstitial on a resume, once in ten minutes), quit; then the Example demo scene's two GUI buttons.
    [Fact]
    public void AnalyticsReportSessionAndLevels()
    {
        var run = new GameRun();
        run.Play("resume", "pause", "resume", "quit");
        var umeng = run.Log.Split('\n').Where(l => l.StartsWith("Umeng.") || l.StartsWith("GoogleMobileAds.InterstitialAd.Show")).ToList();
        Assert.Equal(new[] {
            "Umeng.Analytics.StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, default)", "Umeng.Analytics.onResume(YOUR_UMENG_APP_KEY, default)",
            "Umeng.Analytics.onResume(YOUR_UMENG_APP_KEY, default)", "GoogleMobileAds.InterstitialAd.Show(YOUR_ADMOB_INTERSTITIAL_UNIT_ID)",
            "Umeng.Analytics.onPause()", "Umeng.Analytics.onResume(YOUR_UMENG_APP_KEY, default)", "Umeng.Analytics.onKillProcess()" }, umeng);

        run.Scene = "Example";
        var s = run.Play("tap 1", "tap 2");
        Assert.Equal(1, s[0].Find("GUI/StartLevel [button]"));
        Assert.Equal(2, s[0].Find("GUI/FinishLevel [button]"));
        Assert.Equal(new[] {
            "Umeng.Analytics.StartWithAppKeyAndChannelId(app key, App Store)", "Umeng.Analytics.SetLogEnabled(True)",
            "Umeng.GA.StartLevel(your level name)", "Umeng.GA.FinishLevel(your level name)" },
            run.Log.Split('\n').Where(l => l.StartsWith("Umeng.")));
    }
}
