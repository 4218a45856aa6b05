/*
 * Talks to a leaderboard server over HTTP with Unity's WWW: it fetches rankings, uploads scores,
 * renames a player and fetches Base64 extra data. Each public entry point creates a request
 * object, starts a coroutine on a hidden persistent MonoBehaviour, and returns at once. The
 * coroutine later calls back, and that callback calls Complete on the request. Callers either
 * yield on the request, since it is a CustomYieldInstruction that stops waiting once completed, or
 * subscribe to PostRequest.onCompleted. Every coroutine reports a send event and a result event
 * carrying the HTTP status code through the optional eventLogger hook.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CloudSocial
{
    /// <summary>
    /// Awaitable result of an upload, rename or extra-data call; it keeps waiting until Complete is
    /// called, and a null or empty error counts as success.
    /// </summary>
    public class PostRequest : CustomYieldInstruction
    {
        string _error;
        bool _keepWaiting = true;
        public event Action onCompleted;
        /// <summary>
        /// Clears the wait flag and stores the error before raising onCompleted, so handlers
        /// already see the final success and error values; handlers added after this runs are not
        /// called.
        /// </summary>
        internal void Complete(string error)
        {
            _keepWaiting = false;
            _error = error;
            if (onCompleted != null)
                onCompleted();
        }
        public bool success { get { return string.IsNullOrEmpty(_error); } }

        public string error { get { return _error; } }

        public override bool keepWaiting
        {
            get
            {
                return _keepWaiting;
            }
        }
    }

    /// <summary>
    /// Awaitable result of a ranking fetch; success is inferred from whether the item list was
    /// filled.
    /// </summary>
    public class RankRequest : CustomYieldInstruction
    {
        UserItem _user;
        int _totalCount;
        bool _keepWaiting = true;
        public List<RankItem> items { get; private set; }

        /// <summary>
        /// A null response (transport error, or a state other than 1) only ends the wait, leaving
        /// items and user null and totalCount 0, so success reads false.
        /// </summary>
        internal void Complete(RankResponse rsp)
        {
            _keepWaiting = false;
            if (rsp != null)
            {
                items = rsp.msg.data;
                _user = rsp.msg.user;
                _totalCount = rsp.msg.length;
            }
        }
        public int totalCount { get { return _totalCount; } }

        public bool success { get { return items != null; } }

        public UserItem user { get { return _user; } }

        public override bool keepWaiting
        {
            get
            {
                return _keepWaiting;
            }
        }
    }

    /// <summary>
    /// Constant mixed into the check value sent with each score upload; see GenerateCheck.
    /// </summary>
    const int CHECK = 199;
    /// <summary>
    /// When set, each coroutine logs its request URL and the raw response text.
    /// </summary>
    public static bool debugOn = false;
    /// <summary>
    /// Optional analytics hook that receives an event ID and attributes; while it is null, events
    /// are dropped.
    /// </summary>
    public static Action<string, Dictionary<string, string>> eventLogger;

    static CloudSocial.CloudSocialMono _mono;

    static void PostEvent(string eventID, Dictionary<string, string> attributes)
    {
        if (eventLogger != null)
            eventLogger(eventID, attributes);
    }

    /// <summary>
    /// Fetches the board named by key, sending the device's unique identifier as uuid.
    /// </summary>
    public static RankRequest RequestRank(string key)
    {
        RankRequest req = new RankRequest();

        mono.StartCoroutine(_RequestRank(key, (RankResponse rsp) =>
        {
            req.Complete(rsp);
        }));

        return req;
    }

    /// <summary>
    /// Same as the other overload, but it also adds from and to to the query string.
    /// </summary>
    public static RankRequest RequestRank(string key, int from, int to)
    {
        RankRequest req = new RankRequest();

        mono.StartCoroutine(_RequestRank(from, to, key, (RankResponse rsp) =>
        {
            req.Complete(rsp);
        }));

        return req;
    }

    static IEnumerator _RequestRank(string rankKey, Action<RankResponse> onDone)
    {
        var www = new WWW(URL + "/" + rankKey + "?uuid=" + SystemInfo.deviceUniqueIdentifier);
        if (debugOn)
            Debug.Log(www.url);
        PostEvent("sendRequestRank", new Dictionary<string, string>());
        // Suspends until the download finishes; text, error and headers are read only after this.
        yield return www;
        if (debugOn)
            Debug.Log(www.text);
        PostEvent("requestRank", new Dictionary<string, string>()
        {
            {"retCode",GetStatusCode(www)}
        });
        // The body is parsed only when WWW reports no error, and any state other than 1 is treated
        // as failure, so onDone gets either a parsed response with state 1 or null.
        var response = string.IsNullOrEmpty(www.error) ? JsonUtility.FromJson<RankResponse>(www.text) : null;
        if (response == null || response.state != 1)
        {
            Debug.LogError("Request error");
            onDone(null);
            yield break;
        }
        onDone(response);
    }

    /// <summary>
    /// Pulls the numeric code out of the STATUS header, which holds the HTTP status line: "HTTP/1.1
    /// 200 OK" splits into three parts, and the second, "200", is returned. A missing header or
    /// fewer than three parts yields "NULL".
    /// </summary>
    static string GetStatusCode(WWW www)
    {
        if (!www.responseHeaders.ContainsKey("STATUS"))
        {
            return "NULL";
        }
        var status = www.responseHeaders["STATUS"].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (status.Length < 3)
            return "NULL";
        return status[1];
    }

    static IEnumerator _RequestRank(int from, int to, string rankKey, Action<RankResponse> onDone)
    {
        var www = new WWW(URL + "/" + rankKey + "?uuid=" + SystemInfo.deviceUniqueIdentifier + "&from=" + from + "&to=" + to);
        if (debugOn)
            Debug.Log(www.url);
        PostEvent("sendRequestRank", new Dictionary<string, string>());
        yield return www;
        if (debugOn)
            Debug.Log(www.text);
        PostEvent("requestRank", new Dictionary<string, string>()
        {
            {"retCode",GetStatusCode(www)}
        });
        var response = string.IsNullOrEmpty(www.error) ? JsonUtility.FromJson<RankResponse>(www.text) : null;
        if (response == null || response.state != 1)
        {
            Debug.LogError("Request error");
            onDone(null);
            yield break;
        }
        onDone(response);
    }

    /// <summary>
    /// One leaderboard entry as JsonUtility fills it; score arrives as a string.
    /// </summary>
    [Serializable]
    public class RankItem
    {
        public string name;
        public string uuid;
        public string score;
        public string id;
        public int hasExtra;
        public override string ToString()
        {
            return string.Format("[RankItem]name = {0},uuid = {1},score = {2},id = {3}", name, uuid, score, id);
        }
    }

    [Serializable]
    public class UserItem
    {
        public int rank;
        public string name;
        public string score;
    }

    /// <summary>
    /// JSON shape of a ranking response; JsonUtility matches keys to these field names.
    /// </summary>
    [Serializable]
    internal class RankResponse
    {
        public int state;
        public RankMsg msg;
    }

    /// <summary>
    /// Body of a ranking response: data fills RankRequest.items, user fills its user, and length
    /// fills its totalCount.
    /// </summary>
    [Serializable]
    internal class RankMsg
    {
        public RankInfo info;
        public int phase;
        public int length;
        public List<RankItem> data;
        public UserItem user;
    }

    [Serializable]
    internal class RankInfo
    {
        public string id;
        public string gameId;
        public string name;
        public string desc;
        public string key;
        public string type;
        public string order;
        public string length;
        public string min;
        public string max;
        public string unique;
        public string pre;
        public string num;
        public string check;
        public string updated;
        public string created;
    }

    /// <summary>
    /// Host component for the coroutines; Awake keeps its object alive across scene loads and hides
    /// it from the Hierarchy window.
    /// </summary>
    public class CloudSocialMono : MonoBehaviour
    {
        void Awake()
        {
            GameObject.DontDestroyOnLoad(gameObject);
            gameObject.hideFlags = HideFlags.HideInHierarchy;
        }
    }

    /// <summary>
    /// Creates the host object on first use. Unity's == also treats a destroyed component as null,
    /// so a destroyed host is recreated on the next access.
    /// </summary>
    static CloudSocial.CloudSocialMono mono
    {
        get
        {
            if (_mono == null)
            {
                _mono = (new GameObject()).AddComponent<CloudSocialMono>();
            }
            return _mono;
        }
    }

    /// <summary>
    /// Base endpoints; the coroutines append the rank key or extra ID as a path segment, plus any
    /// query string.
    /// </summary>
    static string URL = "http://www.rankserver.example/index.php/rank/data";
    static string UPLOAD_URL = "http://www.rankserver.example/index.php/rank/upload";
    static string RENAME_URL = "http://www.rankserver.example/index.php/rank/change";
    static string EXTRA_URL = "http://www.rankserver.example/index.php/rank/extra";

    /// <summary>
    /// Asks the server to rename uuid on board key. A null callback result becomes the error
    /// "Response is null", a state other than 1 uses the server's msg as the error, and state 1
    /// completes with no error.
    /// </summary>
    public static PostRequest ChangeName(string key, string uuid, string newname)
    {
        PostRequest req = new PostRequest();
        mono.StartCoroutine(_ChangeName(key, uuid, newname, (PostResponse rsp) =>
        {
            if (rsp == null)
                req.Complete("Response is null");
            else
            {
                if (rsp.state != 1)
                {
                    req.Complete(rsp.msg);
                }
                else
                {
                    req.Complete(null);
                }
            }
        }));

        return req;
    }

    /// <summary>
    /// Uploads score for uuid under name; the outcome is mapped to success or error the same way as
    /// in ChangeName.
    /// </summary>
    public static PostRequest PostScore(string key, string uuid, string name, int score, bool forceUpdate = false, string extra = null)
    {
        PostRequest req = new PostRequest();
        mono.StartCoroutine(_PostScore(key, uuid, name, score, forceUpdate, extra, (PostResponse rsp) =>
        {
            if (rsp == null)
            {
                req.Complete("Response is null");
                return;
            }
            if (rsp.state != 1)
            {
                req.Complete(rsp.msg);
            }
            else
            {
                req.Complete(null);
            }
        }));
        return req;
    }

    /// <summary>
    /// Fetches extra data by ID. On state 1 the request completes first, then onDone receives msg
    /// decoded from Base64 as UTF-8; on every other outcome the request gets an error and onDone
    /// gets null.
    /// </summary>
    public static PostRequest RequestExtra(string extraID, Action<string> onDone)
    {
        PostRequest req = new PostRequest();
        mono.StartCoroutine(_RequestExtra(extraID, (PostResponse rsp) =>
        {
            if (rsp == null)
                req.Complete("Response is null!");
            else
            {
                if (rsp.state != 1)
                {
                    req.Complete(rsp.msg);
                }
                else
                {
                    req.Complete(null);
                    onDone(FromBase64(rsp.msg));
                    return;
                }
            }
            onDone(null);
        }));
        return req;
    }

    /// <summary>
    /// Builds the rename URL with the new name URL-escaped and passes null to onDone only on a
    /// transport error; otherwise it parses the body as a PostResponse whatever its state.
    /// </summary>
    static IEnumerator _ChangeName(string rankKey, string uuid, string newName, Action<PostResponse> onDone)
    {
        var url = RENAME_URL + string.Format("/{0}?uuid={1}&name={2}", rankKey, uuid, WWW.EscapeURL(newName));
        if (debugOn)
            Debug.Log(url);
        var www = new WWW(url);
        PostEvent("sendChangeName", new Dictionary<string, string>());
        yield return www;
        if (debugOn)
            Debug.Log(www.text);
        PostEvent("changeName", new Dictionary<string, string>()
        {
            {"retCode",GetStatusCode(www)}
        });
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            onDone(null);
            yield break;
        }
        var result = JsonUtility.FromJson<PostResponse>(www.text);
        onDone(result);
    }

    /// <summary>
    /// Encodes text as UTF-8 and then Base64; for example, "hi" becomes "aGk=".
    /// </summary>
    static string ToBase64(string str)
    {
        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
    }

    /// <summary>
    /// Inverse of ToBase64: Base64 text to bytes, then the bytes are read as UTF-8.
    /// </summary>
    static string FromBase64(string base64)
    {
        byte[] bytes = Convert.FromBase64String(base64);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Builds the upload URL with the score, its check value c, force as 1 or 0, and the name
    /// URL-escaped; when extra is given, it is Base64-encoded and then URL-escaped so the +, / and
    /// = characters survive in the query.
    /// </summary>
    static IEnumerator _PostScore(string rankKey, string uuid, string name, int score, bool forceUpdate, string extra, Action<PostResponse> onDone)
    {
        int check = GenerateCheck(score);
        var str = "/{0}?uuid={1}&name={2}&score={3}&c={4}&force={5}";
        string url = null;
        // The {6} placeholder is appended only on this branch, so the shorter format call below
        // never refers to an argument it lacks.
        if (extra != null)
        {
            str += "&extra={6}";
            url = UPLOAD_URL + string.Format(str, rankKey, uuid, WWW.EscapeURL(name), score, check, forceUpdate ? 1 : 0, WWW.EscapeURL(ToBase64(extra)));
        }
        else
        {
            url = UPLOAD_URL + string.Format(str, rankKey, uuid, WWW.EscapeURL(name), score, check, forceUpdate ? 1 : 0);
        }
        if (debugOn)
            Debug.Log(url);
        var www = new WWW(url);
        PostEvent("sendPostScore", new Dictionary<string, string>());
        yield return www;
        if (debugOn)
            Debug.Log(www.text);
        PostEvent("postScore", new Dictionary<string, string>()
        {
            {"retCode",GetStatusCode(www)}
        });
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            onDone(null);
            yield break;
        }
        var result = JsonUtility.FromJson<PostResponse>(www.text);
        onDone(result);
    }

    /// <summary>
    /// Requests EXTRA_URL/extraID with no query string; error handling matches _ChangeName.
    /// </summary>
    static IEnumerator _RequestExtra(string extraID, Action<PostResponse> onDone)
    {
        var url = EXTRA_URL + "/" + extraID;
        if (debugOn)
            Debug.Log(url);
        var www = new WWW(url);
        PostEvent("sendRequestExtra", new Dictionary<string, string>());
        yield return www;
        if (debugOn)
            Debug.Log(www.text);
        PostEvent("requestExtra", new Dictionary<string, string>()
        {
            {"retCode",GetStatusCode(www)}
        });
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            onDone(null);
            yield break;
        }
        var result = JsonUtility.FromJson<PostResponse>(www.text);
        onDone(result);
    }

    /// <summary>
    /// Shape of the upload, rename and extra responses: state 1 marks success, and msg holds either
    /// an error text or, for extra data, the Base64 payload.
    /// </summary>
    [Serializable]
    class PostResponse
    {
        public int state;
        public string msg;
    }

    /// <summary>
    /// Takes the absolute value of 199·sin(score, in radians) plus score/199, then truncates it to
    /// int; score/199 is integer division. For score 0 both terms are 0, giving 0; for score 500
    /// the second term is 2.
    /// </summary>
    static int GenerateCheck(int score)
    {
        return (int)Mathf.Abs(CHECK * Mathf.Sin(score) + score / CHECK);
    }
}
