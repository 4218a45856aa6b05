/*
 * Persists across scene loads and reports the analytics session: resume at start, kill on quit.
 */
using UnityEngine;
using Umeng;

public class UmengManager : MonoBehaviour
{
    bool isPause = true;

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this.transform.gameObject);

        Umeng.Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
    }

    //application sleep
    void OnApplicationPause(bool pauseStatus)
    {
        isPause = pauseStatus;
        if (isPause)
        {
            Umeng.Analytics.onPause();
        }
        else
        {
            Umeng.Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
        }
    }

    //application quit
    void OnApplicationQuit()
    {
        Umeng.Analytics.onKillProcess();
    }
}
