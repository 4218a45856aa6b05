// Stand-in for the Umeng analytics SDK (Analytics, GA); the SDK is not available here.
// Nothing is sent anywhere: each call is logged to stderr.
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static string AppKey { get; private set; }
        public static string ChannelId { get; private set; }

        internal static void Record(string call)
        {
            Debug.Log("Umeng." + call);
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            AppKey = appKey;
            ChannelId = channelId;
            Record("Analytics.StartWithAppKeyAndChannelId(" + appKey + ", " + channelId + ")");
        }

        public static void SetLogEnabled(bool value)
        {
            Record("Analytics.SetLogEnabled(" + value + ")");
        }

        public static void onResume(string appKey, string channelId)
        {
            Record("Analytics.onResume(" + appKey + ", " + channelId + ")");
        }

        public static void onPause()
        {
            Record("Analytics.onPause()");
        }

        public static void onKillProcess()
        {
            Record("Analytics.onKillProcess()");
        }
    }

    public static class GA
    {
        public enum PaySource
        {
            AppStore
        }

        public static void StartLevel(string level)
        {
            Analytics.Record("GA.StartLevel(" + level + ")");
        }

        public static void FinishLevel(string level)
        {
            Analytics.Record("GA.FinishLevel(" + level + ")");
        }

        public static void Pay(double cash, PaySource source, double coin)
        {
            Analytics.Record("GA.Pay(" + cash + ", " + source + ", " + coin + ")");
        }
    }
}
