using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CA
{
    public class Database
    {
        [DllImport("__Internal")]
        public static extern bool CA_isInstalled(string package);   //native function to check installed

        
        private static string RootPath
        {
            get
            {
                return Application.persistentDataPath + "/CA";
            }
        }

        static Database()
        {
            if (!Directory.Exists(RootPath))
            {
                Directory.CreateDirectory(RootPath);
            }
        }

        public static void SaveResponse(string json)
        {
            File.WriteAllText(RootPath + "/adInfo.json",json);
        }

        public static string LoadResponse()
        {
            var file = RootPath + "/adInfo.json";
            if (!File.Exists(file))
            {
                return null;
            }
            return File.ReadAllText(file);
        }

        public static void Save(string url, Texture2D tex)
        {
            var buffer = tex.EncodeToJPG();
            File.WriteAllBytes(RootPath + "/" + WWW.EscapeURL(url), buffer);
        }

        public static bool Exist(string url)
        {
            return File.Exists(RootPath + "/" + WWW.EscapeURL(url));
        }

        public static Texture2D Load(string url)
        {
            if (!Exist(url))
            {
                return null;
            }

            var buffer = File.ReadAllBytes(RootPath + "/" + WWW.EscapeURL(url));
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(buffer, true);
            return tex;
        }

        public static DateTime GetLastShowTime(string package)
        {
            var date = PlayerPrefs.GetString("cloud_atkas_last_showtime_" + package, string.Empty);
            if (string.IsNullOrEmpty(date))
            {
                return DateTime.MinValue;
            }
        
            try
            {
                var l = long.Parse(date);
                return DateTime.FromBinary(l);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return DateTime.MinValue;
            }
        }


        public static void MarkShowTime(string package)
        {
            PlayerPrefs.SetString("cloud_atkas_last_showtime_" + package, DateTime.Now.ToBinary().ToString());
        }

        public static int totalSessionCount
        {
            get
            {
                return PlayerPrefs.GetInt("cloud_atlas_sessioncount", 0);
            }
            set
            {
                PlayerPrefs.SetInt("cloud_atlas_sessioncount", value);
            }
        }

        public static int lastShowSessionIndex
        {
            get
            {
                return PlayerPrefs.GetInt("cloud_atlas_lastShowSessionIndex", 0);
            }
            set
            {
                PlayerPrefs.SetInt("cloud_atlas_lastShowSessionIndex", value);
            }
        }

        public static int GetShowCount(string package)
        {
            return PlayerPrefs.GetInt("cloud_atlas_showcount_" + package, 0);
        }
        
        public static void AddShowCount(string package)
        {
            var key = "cloud_atlas_showcount_" + package;
            PlayerPrefs.SetInt(key,GetShowCount(package)+1);
        }

        public static bool IsInstalled(string packageName)
        {
            
            if (string.IsNullOrEmpty(packageName))
            {
                return false;
            }

#if UNITY_ANDROID
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
            using (AndroidJavaClass packageManagerClass = new AndroidJavaClass("android.content.pm.PackageManager"))
            {
               
                int GET_ACTIVITIES = packageManagerClass.GetStatic<int>("GET_ACTIVITIES");
                try
                {
                    packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, GET_ACTIVITIES);   
                }
                catch (Exception e)
                {
                    Debug.LogException(e);  //throws exception when not installed, but is ok.
                    return false;
                }
                return true;
            }
#elif UNITY_IOS
             return CA_isInstalled(packageName);

#else
            return false;
#endif
            
        }

    }
}
