/*
 * Demo component for UI buttons: Awake subscribes status-text handlers and relaxes the show
 * intervals, OnInit requests an ad for the googleplay channel, OnShow shows it once both textures
 * are cached, and IsInstalled prints the install check for a fixed package name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using CA;

public class Test : MonoBehaviour
{
    public Text status;
    
    private void Awake()
    {
        status.text = "not init";
        
        CloudAtlas.onAdCached += () =>
        {
            status.text = "Get Ad success,canShow = " + CloudAtlas.canShow;
        };
        
        CloudAtlas.onRequestError += (error) =>
        {
            status.text = error;
        };
        
        // Zero hours and zero sessions remove those waits, but canShow still needs
        // initSilentSessionCount sessions.
        CloudAtlas.internalHour = 0;
        CloudAtlas.internalSessions = 0;
        CloudAtlas.autoDisappearSeconds = 3;
    }

    public void OnInit()
    {
        status.text = "initing...";
        CloudAtlas.Request("googleplay");
    }

    public void OnShow()
    {
        if (!CloudAtlas.hasCachedAd)
        {
            return;
        }

        CloudAtlas.Show();
        
    }

    public void IsInstalled()
    {
        status.text = Database.IsInstalled("com.examplestudio.sampleball1").ToString();
    }
    
   


}
