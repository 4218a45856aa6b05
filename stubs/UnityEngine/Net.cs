// Stand-in for UnityEngine's WWW and UnityEngine.Networking (engine not available here). file:// URLs are
// read at once; http(s) goes through one .NET HttpClient (which follows http_proxy/https_proxy and
// SSL_CERT_FILE), started at construction and finished on a worker thread while coroutines poll isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly string m_Url;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        volatile bool m_IsDone;
        AssetBundle m_AssetBundle;

        public WWW(string url)
        {
            m_Url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
                catch (Exception e) { m_Error = e.Message; }
                m_IsDone = true;
            }
            else Fetch();
        }

        async void Fetch()
        {
            try
            {
                using (var rsp = await s_Client.GetAsync(m_Url))
                {
                    m_Bytes = await rsp.Content.ReadAsByteArrayAsync();
                    foreach (var h in rsp.Headers.Concat(rsp.Content.Headers)) m_Headers[h.Key] = string.Join(", ", h.Value);
                    m_Headers["STATUS"] = "HTTP/" + rsp.Version + " " + (int)rsp.StatusCode + " " + rsp.ReasonPhrase;
                    if (!rsp.IsSuccessStatusCode) m_Error = (int)rsp.StatusCode + " " + rsp.ReasonPhrase;
                }
            }
            catch (Exception e) { m_Error = e.Message; }
            m_IsDone = true;
        }

        public override bool keepWaiting { get { return !m_IsDone; } }
        public bool isDone { get { return m_IsDone; } }
        public string url { get { return m_Url; } }
        public string error { get { return m_Error; } }
        public string text { get { return new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd(); } }
        public Dictionary<string, string> responseHeaders { get { return m_Headers; } }

        /// <summary>A new texture of the downloaded PNG or JPEG image.</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(m_Bytes);
                return tex;
            }
        }

        /// <summary>The stand-in bundle (format in Assets.cs) the download holds; null when it is not one.</summary>
        public AssetBundle assetBundle
        {
            get { return m_AssetBundle ?? (m_AssetBundle = m_IsDone && m_Error == null ? AssetBundle.FromBytes(m_Bytes) : null); }
        }

        public static string EscapeURL(string s) { return Networking.UnityWebRequest.EscapeURL(s); }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        /// <summary>Form-style escaping as Unity does it: UTF-8 bytes as lowercase %xx, space as '+'.</summary>
        public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s); }
    }
}
