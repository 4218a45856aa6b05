/*
 * Startup and lifecycle hub for the main scene. Awake loads the localized menu table, starts
 * analytics, configures the rating prompt and ad display, and increments the open count. On every
 * resume, OnApplicationPause chooses between an interstitial and a CloudAtlas page for players who
 * have not paid. Update maps the Escape key to back navigation or quitting.
 */
using UnityEngine;
using CA;
using UnityEngine.EventSystems;
using System.IO;
using System;

public class ApplicationView : MonoBehaviour
{

    public static bool disableFocusedAD      = false;

    void Awake()
    {
        Application.targetFrameRate = 40;

        string sysLang = Application.systemLanguage.ToString();
        // Tries the system language first, then its "_Auto" variant, then English. The loader
        // strips the file extension because Resources.Load takes paths without one, so a path
        // ending in ".csv" loses that suffix.
        ULocalization.Localize.Load("menu", "csv", sysLang, new[] {
            sysLang + "_Auto",
            SystemLanguage.English.ToString()
        }, path =>
        {
            var ext = Path.GetExtension(path);
            path = path.Substring(0, path.Length - ext.Length);
            return Resources.Load<TextAsset>(path);
        });

        // A press must move 20 pixels before it becomes a drag, so small finger jitter on a block
        // is treated as a tap.
        EventSystem.current.pixelDragThreshold = 20;
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", AppChannel.channelID);


        GameController.openCount += 1;

        CloudAtlas.internalHour = 0.5f;
        CloudAtlas.autoDisappearSeconds = 4f;
        CloudAtlas.Request(AppChannel.channelID);

        iRate.daysUntilPrompt = 1;
        iRate.promptAtLaunch = false;
        iRate.rateUrl = GameController.iOSDownloadUrl;
        iRate.usesUntilPrompt = 2;

        Social.Active.localUser.Authenticate(obj=>{});
        ADController.ShowBanner();
        if (!IAPHelper.paidUser)
        {
            CloudAtlas.Show(null);
        }
    }


    void ShowCA()
    {
        if (CloudAtlas.canShow)
        {
            // The banner is hidden while the CloudAtlas content is up and comes back in its close
            // callback.
            ADController.HideBanner();
            CloudAtlas.Show(() =>
            {
                ADController.ShowBanner();
            });
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (IAPHelper.paidUser)
        {
            return;
        }

        // Acts only on resume (paused is false), and does nothing while IAPHelper.inPurchasing is
        // set, so returning from a purchase shows nothing.
        if (!paused)
        {
            if (IAPHelper.inPurchasing)
            {
                return;
            }

            // Whichever of the two is ready is shown. When both are ready, a coin flip picks one;
            // when neither is, nothing happens.
            if (ADController.CanShowInterstAd && !CloudAtlas.canShow) {
                ADController.ShowInterstitial();
            } else if (!ADController.CanShowInterstAd && CloudAtlas.canShow) {
                ShowCA();
            } else if (ADController.CanShowInterstAd && CloudAtlas.canShow) {
                if (UnityEngine.Random.value < 0.5f) {
                    ADController.ShowInterstitial();
                } else {
                    ShowCA();
                }
            }
        }
    }

    [ContextMenu("ClearPref")]
    public void ClearPref()
    {
        PlayerPrefs.DeleteAll();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // On the menu page Escape quits; on any other page it goes back one page.
            if (UISceneManager.current.currentPageID == "PageMenu")
            {
                Application.Quit();
            } else {
                UISceneManager.current.Back();
            }
        }
    }
    
}
