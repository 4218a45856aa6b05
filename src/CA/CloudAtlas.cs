/*
 * Fetches one cross-promotion ad description over HTTP, keeps its JSON and images on disk through
 * Database, and shows it in a Display prefab when the frequency rules allow. Request's response
 * callback runs off the Unity thread, so it hands its work to CloudAtlasMono, which queues actions
 * and runs them in Update. DownloadAll then loads the background image and the icon, and raises
 * onAdCached once both are present. The static constructor restores a saved response and its
 * images when that ad has not yet been shown. Show checks canShow, then records the session index,
 * time and count for the ad's package.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;

namespace CA
{
    /// <summary>
    /// Static facade: all state lives in static fields, and first access runs the static
    /// constructor, which creates the CloudAtlasMono helper object.
    /// </summary>
    public class CloudAtlas
    {
        /// <summary>
        /// An event logger for the request events.
        /// </summary>
        public static Action<string, Dictionary<string,string>> eventLogger;
        
        private static string _bundeID;
        /// <summary>
        /// Set by Request to turn away overlapping calls; cleared when the HTTP callback starts,
        /// when creating the request fails, and when DownloadAll ends or exits early.
        /// </summary>
        private static bool _isFetching;
        /// <summary>
        /// Minimum hours since the ad's package was last shown before canShow allows it again;
        /// default 2.
        /// </summary>
        private static float _internalHour = 2;
        /// <summary>
        /// Minimum number of sessions between two shows, checked in canShow; default 0.
        /// </summary>
        private static int _internalSession;
        private static CloudAtlasMono _mono;
        /// <summary>
        /// canShow stays false until Database.totalSessionCount reaches this; with the default 2,
        /// the first launch (count 1 after CloudAtlasMono.Awake) cannot show the ad.
        /// </summary>
        private static int _initSilentSessionCount = 2;

        private static Texture2D _texture; //背景图
        private static Texture2D _icon;    //小图
        /// <summary>
        /// Created lazily from a Resources prefab in Show and reused afterwards.
        /// </summary>
        private static Display _display;
        /// <summary>
        /// Current ad; null means nothing to show, and canShow and featureAppBundleIdentifier both
        /// check for it.
        /// </summary>
        private static AdInfo _adInfo;

        static CloudAtlas()
        {
            // AddComponent runs CloudAtlasMono.Awake at once, which increments the persisted
            // session count, so the first touch of CloudAtlas counts as a session.
            _mono = new GameObject("CloudAtlas").AddComponent<CloudAtlasMono>();
            autoDisappearSeconds = 4; //default 4 
            
            // Only an ad that has not been shown yet is restored; after Show sets IsLastShowed,
            // the next launch starts empty until a new Request succeeds.
            if (!IsLastShowed)
            {
                var json = Database.LoadResponse();
                if (json == null)
                {
                    return;
                }

                try
                {
                    // A corrupt saved file is logged and leaves no ad loaded rather than failing
                    // the type initializer.
                    _adInfo = JsonUtility.FromJson<AdInfo>(json);    
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return;
                }
                
                if (_adInfo == null)
                {
                    return;
                }
                
                // Portrait uses the imageHorizontal file and landscape uses imageVertical,
                // matching the choice in Request's callback so the same cached file is found.
                if (IsPortrait)
                {
                    _texture = Database.Load(_adInfo.imageHorizontal);
                }
                else
                {
                    _texture = Database.Load(_adInfo.imageVertical);
                }
                // Database.Load returns null for a missing file, so a missing image or icon leaves
                // hasCachedAd false.
                _icon = Database.Load(_adInfo.icon);
                
            }
        }
        
        /// <summary>
        /// Raised from coroutines or queued actions on CloudAtlasMono, so handlers run on the Unity
        /// thread, except onRequestError, which is called directly inside Request when creating the
        /// request throws.
        /// </summary>
        public static event Action onAdCached;
        public static event Action<string> onRequestError;
        public static event Action onAdClicked;

        /// <summary>
        /// With no eventLogger set, events are dropped.
        /// </summary>
        private static void PostEvent(string eventID, Dictionary<string,string> attributes)
        {
            if (eventLogger != null)
            {
                eventLogger(eventID,attributes);
            }
        }


        public static AdInfo adInfo
        {
            get
            {
                return _adInfo;
            }
        }

        public static Texture2D texture
        {
            get
            {
                return _texture;
            }
        }

        public static Texture2D icon
        {
            get
            {
                return _icon;
            }
        }

        /// <summary>
        /// Persisted flag: set by Show and reset when a new ad response is saved; it decides
        /// whether the static constructor restores the saved ad.
        /// </summary>
        private static bool IsLastShowed
        {
            get
            {
                return PlayerPrefs.GetInt("CA_LAST_SHOWED", 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt("CA_LAST_SHOWED", value?1:0);
            }
        }


        /// <summary>
        /// Read from Application.identifier on first use and cached after that.
        /// </summary>
        public static string bundleIdentifier
        {
            get
            {
                if (_bundeID != null)
                {
                    return _bundeID;
                }
                
                _bundeID = Application.identifier;
                
                return _bundeID;
            }
        }
        
        /// <summary>
        /// Uses the device language.
        /// </summary>
        public static void Request(string channel)
        {
            Request(channel, Application.systemLanguage);
        }

        public static void Request(string channel, SystemLanguage lan)
        {
            // A second call while a request is in flight returns silently, without raising an
            // error.
            if (_isFetching)
            {
                return;
            }

            _isFetching = true;

            try
            {
                Debug.Log("Start Request Cloud Atlas, channel = " + channel + ",lan = " + lan.ToString());
                // The path carries the bundle identifier and the channel, and the language goes in
                // as a query value using the enum name, for example English.
                var req = WebRequest.Create("https://ads.example/index.php/cloud/atlas/" + bundleIdentifier + "/" + channel + "?lan=" + lan.ToString());
                
                req.Method = "GET";
                
                var eventid = "sendGetad";
                var attr = new Dictionary<string, string>();
                attr.Add("channel", channel);
                attr.Add("package",bundleIdentifier);
                // sendGetad is logged before any response arrives, with the channel and package.
                PostEvent(eventid,attr);
                
                // The callback runs off the Unity thread, so every touch of Unity state or events
                // below is queued through _mono.RunOnUnityThread.
                req.BeginGetResponse(ar =>
                {
                    // Cleared as soon as the response arrives, so isFetching does not cover the
                    // image downloads that follow.
                    _isFetching = false;
                    string rspString;
                    HttpStatusCode statusCode;
                    try
                    {
                        // HttpWebRequest raises a WebException from EndGetResponse for error
                        // statuses, so those take the catch path and never reach parsing.
                        using (var hrsp = (HttpWebResponse)req.EndGetResponse(ar))
                        using (var reader = new System.IO.StreamReader(hrsp.GetResponseStream(), Encoding.UTF8))
                        {
                            statusCode = hrsp.StatusCode;
                            rspString = reader.ReadToEnd();
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the message reaches onRequestError, and no getad event is posted on
                        // this path.
                        _mono.RunOnUnityThread(() => CallError(e.Message));
                        return;
                    }
                    Debug.Log(rspString);


                    try
                    {
                        var r = JsonUtility.FromJson<AdInfo>(rspString);

                        // An empty id clears the current ad without touching the saved file or the
                        // loaded textures, so canShow fails on its null check even if hasCachedAd
                        // stays true.
                        if (string.IsNullOrEmpty(r.id))
                        {
                            _mono.RunOnUnityThread(() => _adInfo = null);
                        }
                        else
                        {
                            // The raw JSON is saved first so the static constructor can restore it
                            // next launch, and IsLastShowed is reset so that restore happens.
                            _mono.RunOnUnityThread(() =>
                            {
                                Database.SaveResponse(rspString);
                                IsLastShowed = false;
                                _adInfo = r;
                    
                                string img = !IsPortrait ? r.imageVertical : r.imageHorizontal;
                                string icon = r.icon;
                                _mono.StartCoroutine(DownloadAll(img, icon));
                            });
                        }
                        
                    }
                    catch (Exception e)
                    {
                        // A parse failure also clears the current ad; the getad event below is
                        // still posted.
                        _mono.RunOnUnityThread(() => _adInfo = null);
                        Debug.LogException(e);
                    }

                    // getad is posted whenever a response was read, including empty-id and parse
                    // failures, with the status name as retCode, for example OK.
                    _mono.RunOnUnityThread(() =>
                    {
                        var eventid2 = "getad";
                        var attr2 = new Dictionary<string, string>();
                        attr2.Add("retCode" , statusCode.ToString());
                        attr2.Add("channel", channel);
                        attr2.Add("package",bundleIdentifier);
                        PostEvent(eventid2, attr2);
                    });

                }, null);
            }
            catch (Exception e)
            {
                // Failures while building the request reset the flag and report the stack trace
                // rather than the message.
                Debug.LogException(e);
                _isFetching = false;
                CallError(e.StackTrace);
            }
        }

        /// <summary>
        /// Returns an empty string when there is no current ad.
        /// </summary>
        public static string featureAppBundleIdentifier
        {
            get
            {
                if (_adInfo == null)
                {
                    return string.Empty;
                }

                return _adInfo.package;
            }
        }


        private static void CallError(string error)
        {
            if (onRequestError != null)
            {
                onRequestError(error);
            }
        }

        /// <summary>
        /// A square screen counts as landscape.
        /// </summary>
        private static bool IsPortrait
        {
            get
            {
                return Screen.width < Screen.height;
            }
        }

        public static bool isFetching
        {
            get
            {
                return _isFetching;
            }
        }

        /// <summary>
        /// Runs as a coroutine on _mono. A missing URL raises an error before any download starts.
        /// A failed download stores null in its texture field, which also drops any earlier
        /// texture.
        /// </summary>
        private static IEnumerator DownloadAll(string imageURL, string iconURL)
        {
            if (string.IsNullOrEmpty(imageURL))
            {
                Debug.LogError("Image link url is empty");
                CallError("Image link url is empty");
                _isFetching = false;
                yield break;
            }

            if (string.IsNullOrEmpty(iconURL))
            {
                CallError("Icon link url is empty");
                _isFetching = false;
                yield break;
            }

            // Waiting on the nested coroutine makes the icon download start only after the image
            // has been stored.
            yield return _mono.StartCoroutine(DownloadImage(imageURL, tex =>
            {
                _texture = tex;
            }));
            
            yield return _mono.StartCoroutine(DownloadImage(iconURL, icon =>
            {
                _icon = icon;
            }));

            _isFetching = false;

            // If either download failed, its texture is null and onAdCached is skipped; the error
            // was already raised in DownloadImage.
            if (hasCachedAd)
            {
                if (onAdCached != null)
                {
                    onAdCached();
                }
            }
        }
        
        /// <summary>
        /// Cache files are keyed by the escaped URL inside Database, so a URL is downloaded once
        /// and later read from disk. onCompleted runs once, with null after a network error.
        /// </summary>
        private static IEnumerator DownloadImage(string url, Action<Texture2D> onCompleted)
        {
            if (Database.Exist(url))
            {
                Debug.Log("Already exist image in cache");
                var tex = Database.Load(url);
                onCompleted(tex);
            }
            else
            {
                WWW www = new WWW(url);
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    CallError(www.error);
                    onCompleted(null);
                }
                else
                {
                    var tex = www.texture;
                    // Stored as JPG, so any transparency in the downloaded image is gone when it
                    // is reloaded from the cache.
                    Database.Save(url, tex);
                    onCompleted(tex);
                }
            }
        }

        /// <summary>
        /// Filter out the Cloud Atlas for this many hours after the last show
        /// </summary>
        public static float internalHour
        {
            // The getter is private; canShow reads the field directly.
            private get { return _internalHour; }
            set { _internalHour = value; }
        }

        /// <summary>
        /// Filter out the Cloud Atlas During this sessions
        /// </summary>
        public static int internalSessions
        {
            get { return _internalSession; }
            set { _internalSession = value; }
        }

        public static int initSilentSessionCount
        {
            get { return _initSilentSessionCount; }
            set { _initSilentSessionCount = value; }
        }

        /// <summary>
        /// Set the seconds to hide all UI automatically, set it to non-positive if want to turn off this feature.
        /// Be care to call it before CloudAtlas.Show().
        /// </summary>
        public static float autoDisappearSeconds { get; set; }

        /// <summary>
        /// All checks must pass, in this order: an ad is loaded, its package is not installed, more
        /// than internalHour hours since its last show, at least internalSessions sessions since
        /// then, at least initSilentSessionCount sessions in total, and both textures are cached.
        /// </summary>
        public static bool canShow
        {
            get
            {
                if (_adInfo == null)
                {
                    return false;
                }
                
                if (Database.IsInstalled(_adInfo.package))
                {
                    return false;
                }
                
                // A package never shown yields DateTime.MinValue, so the gap is huge and passes.
                // With internalHour 2, a show at 10:00 blocks until just after 12:00; exactly 2.0
                // hours still fails because of <=.
                var lastTime = Database.GetLastShowTime(_adInfo.package);
                var diff = DateTime.Now - lastTime;
                if (diff.TotalHours <= _internalHour)
                {
                    return false;
                }

                // Example: total 5, last show in session 3, internalSessions 3 gives 5 - 3 = 2 <
                // 3, so the ad is blocked until session 6.
                if (Database.totalSessionCount - Database.lastShowSessionIndex < internalSessions)
                {
                    return false;
                }

                if (Database.totalSessionCount < initSilentSessionCount)
                {
                    return false;
                }

                return hasCachedAd;
            }
        }

        /// <summary>
        /// Checks only the two textures, not whether an ad is loaded.
        /// </summary>
        public static bool hasCachedAd
        {
            get
            {
                return _texture != null && _icon != null;
            }
        }
        
        public static void Show(Action onHide = null)
        {
            if (!canShow)
            {
                return;
            }

            // The prefab is picked by orientation on the first show only; later calls reuse it.
            if (_display == null)
            {
                var prefabName = IsPortrait ? "CA_Portrait_Display" : "CA_Landscape_Display";
                _display = UnityEngine.Object.Instantiate(Resources.Load<Display>(prefabName));
            }


            // Both buttons go through hide, so onHide runs after a click; Display's automatic
            // fade-out calls Hide directly and skips onHide.
            Action hide = () =>
            {
                Hide();
                if (onHide != null)
                {
                    onHide();
                }
            };
            
            _display.Setup(_texture,
                _icon,
                _adInfo.appName, _adInfo.type, _adInfo.desc,
                () =>
                {
                    hide();
                }, () =>
                {
                    // Opens the ad's download link, raises onAdClicked, then hides.
                    Application.OpenURL(_adInfo.download);
                    if (onAdClicked != null)
                    {
                        onAdClicked();
                    }
                    hide();
                });
      
            // Once marked, the next launch will not restore this saved ad.
            IsLastShowed = true;
            _display.Show();
            
            // Records the current session as the last show, plus the time and count for the
            // package; canShow's interval checks read these.
            Database.lastShowSessionIndex = Database.totalSessionCount;
            Database.MarkShowTime(_adInfo.package);
            Database.AddShowCount(_adInfo.package);
        }

        /// <summary>
        /// Only deactivates the shared display, which exists only after Show has created it.
        /// </summary>
        public static void Hide()
        {
            _display.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Helper created by the CloudAtlas static constructor; it runs coroutines and drains actions
    /// queued from other threads.
    /// </summary>
    public class CloudAtlasMono : MonoBehaviour
    {
        /// <summary>
        /// The object survives scene loads, so this increment happens once per launch.
        /// </summary>
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            ++Database.totalSessionCount;
        }


        /// <summary>
        /// Shared between the HTTP callback thread and Update, so every access takes its lock.
        /// </summary>
        private List<Action> _actionList = new List<Action>();

        public void RunOnUnityThread(Action action)
        {
            lock (_actionList)
            {
                _actionList.Add(action);
            }
        }

        /// <summary>
        /// Runs each queued action in order on the Unity thread once per frame, then empties the
        /// list; callers of RunOnUnityThread wait on the lock meanwhile.
        /// </summary>
        private void Update()
        {
            lock (_actionList)
            {
                foreach (var a in _actionList)
                {
                    a();
                }

                _actionList.Clear();
            }
        }

        /// <summary>
        /// Resuming from pause counts as another session, just like a relaunch.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                ++Database.totalSessionCount;
            }
            
        }
    }

    /// <summary>
    /// Shape of the server's JSON as read by JsonUtility; field names must match the JSON keys.
    /// </summary>
    [Serializable]
    public class AdInfo
    {
        /// <summary>
        /// id of the ad
        /// </summary>
        public string id;

        /// <summary>
        /// package of app
        /// </summary>
        public string package;

        /// <summary>
        /// url to download 
        /// </summary>
        public string download;

        /// <summary>
        /// imageVertical is used in landscape and imageHorizontal in portrait.
        /// </summary>
        public string imageVertical;
        public string imageHorizontal;

        /// <summary>
        /// description
        /// </summary>
        public string desc;

        public string channel;

        public string appName;

        public string icon;
        
        public string type;

        public override string ToString()
        {
            return string.Format("[AdInfo]id={0},package={1},download={2},imageHorizontal={3},imageVertical={4},desc={5}",
                id,package,download,imageHorizontal,imageVertical,desc);
        }
    }
}
