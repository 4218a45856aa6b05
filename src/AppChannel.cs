/*
 * Reads the distribution channel ID once from a JSON text asset named AppChannel in Resources and
 * caches it. Create builds an instance holding a given ID.
 */
using UnityEngine;

[System.Serializable]
public class AppChannel
{
    [SerializeField] string _channelID;

    static AppChannel _instance;

    public static string channelID
    {
        get
        {
            return Get()._channelID;
        }
    }

    public static bool hasChannel
    {
        get
        {
            // A null or empty ID both count as no channel.
            return !string.IsNullOrEmpty( Get()._channelID );
        }
    }

    public static AppChannel Create( string channelID )
    {
        return new AppChannel { _channelID = channelID };
    }

    static AppChannel Get()
    {
        if (_instance == null)
        {
            var textAsset = Resources.Load<TextAsset>( "AppChannel" );
            _instance = JsonUtility.FromJson<AppChannel>( textAsset.text );
        }
        return _instance;
    }
}
