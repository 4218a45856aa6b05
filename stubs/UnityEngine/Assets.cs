// Stand-in for UnityEngine's assets and asset loading (engine not available here): Texture2D, Sprite,
// TextAsset, AudioClip, AudioSource, Material, Shader, Camera, ScreenCapture, Resources, AssetBundle,
// AssetBundleManifest, AssetBundleRequest; and UnityStandardAssets.ImageEffects.Twirl.
//
// Resources.Load(path) reads <Application.dataPath>/Resources/<path>.<any extension>: a TextAsset from any
// file, an AudioClip (blank placeholder) from any file, a Texture2D or Sprite from a PNG or JPEG file, a
// ScriptableObject from a JSON file (JsonUtility.FromJsonOverwrite). A GameObject, or a component of its
// root, comes from the prefab the host registered under that path (Player.RegisterPrefab).
//
// Stand-in asset bundle file format (what WWW.assetBundle reads, e.g. StreamingAssets/avatar.v2):
// UTF-8 text, one entry a line; blank lines and lines starting with '#' are skipped.
//   AssetBundle <name>       first line: marks the file as a bundle and names it
//   bundle <bundle name>     the bundle holds the AssetBundleManifest (asset "AssetBundleManifest") and this
//                            line lists one bundle in it; "name.variant" is a bundle with a variant, as Unity
//                            names them
//   <asset path>             an asset the bundle holds, e.g. Assets/Images/avatar_v2/avatar_s_1.jpg, read from
//                            <Application.dataPath>/../<asset path>; a path the host registered a prefab
//                            under gives that prefab
// LoadAsset matches a listed path ignoring case (Unity stores bundle asset names lowercase).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>No GPU here: a texture keeps its size and the encoded image it was loaded from.</summary>
    public class Texture2D : Object
    {
        int m_Width, m_Height;
        byte[] m_Image;

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }

        /// <summary>Reads the size of a PNG or JPEG image; false for other data.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            m_Width = w; m_Height = h; m_Image = data;
            return true;
        }

        /// <summary>Nothing is rendered here, so the pixels read from the screen are black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { m_Image = null; }
        public void Apply() { }

        /// <summary>The image the texture was loaded from, else a black PNG of its size (LoadImage reads both).</summary>
        public byte[] EncodeToJPG() { return m_Image ?? BlankPng(m_Width, m_Height); }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 8 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }

        internal static byte[] BlankPng(int width, int height)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width); BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            BigEndian(b, 8 + data.Length, ~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public sealed class Sprite : Object
    {
        Rect m_Rect;
        public Rect rect { get { return m_Rect; } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { m_Rect = rect }; }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd(); } }
    }

    /// <summary>A blank placeholder: nothing is decoded or heard here.</summary>
    public sealed class AudioClip : Object { }

    /// <summary>Plays nothing; what it would play is logged to standard error, as Unity plays only when enabled.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public void Play() { Report("Play", m_Clip); }
        public void PlayOneShot(AudioClip clip) { Report("PlayOneShot", clip); }

        void Report(string call, AudioClip c)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            Debug.Log("AudioSource " + name + " " + call + ": " + (c ? c.name : "null") + " volume " + m_Volume + (call == "Play" && m_Loop ? " loop" : ""));
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; }
        public Shader shader { get; set; }
        /// <summary>Nothing is drawn here: a keyword changes nothing.</summary>
        public void EnableKeyword(string keyword) { }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera (Unity picks the one tagged "MainCamera"; nothing is tagged here).</summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes the screen (black: nothing is rendered here) as a PNG under persistentDataPath, as a phone does.</summary>
        public static void CaptureScreenshot(string filename)
        {
            var path = Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, Texture2D.BlankPng(Screen.width, Screen.height));
            Debug.Log("ScreenCapture: " + path);
        }
    }

    internal static class AssetFiles
    {
        static readonly string[] s_Images = { ".png", ".jpg", ".jpeg" };

        /// <summary>An asset of the asked type made from the file, or null when the file cannot be one.</summary>
        internal static Object Load(string file, Type type)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            Object asset = null;
            if (type == typeof(Sprite) || type == typeof(Texture2D) || (type == typeof(Object) && s_Images.Contains(Path.GetExtension(file).ToLowerInvariant())))
            {
                var tex = new Texture2D(2, 2) { name = name };
                if (!tex.LoadImage(File.ReadAllBytes(file))) return null;
                asset = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            else if (type == typeof(AudioClip)) asset = new AudioClip();
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                asset = so;
            }
            else if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file));
            if (asset != null) asset.name = name;
            return asset;
        }

        /// <summary>The prefab the host registered under path (or, for a component type, that component of its root).</summary>
        internal static Object Prefab(string path, Type type)
        {
            var key = Player.s_Prefabs.Keys.FirstOrDefault(k => string.Equals(k, path, StringComparison.OrdinalIgnoreCase));
            if (key == null) return null;
            var prefab = Player.s_Prefabs[key];
            if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            return type.IsAssignableFrom(typeof(GameObject)) ? prefab : null;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (s_Loaded.TryGetValue(key, out asset) && asset) return asset;
            asset = AssetFiles.Prefab(path, systemTypeInstance);
            if (asset == null && !typeof(Component).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(GameObject))
            {
                var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
                var file = Path.GetFileName(path);
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
                        if (Path.GetFileNameWithoutExtension(f) == file && Path.GetExtension(f) != ".meta" && (asset = AssetFiles.Load(f, systemTypeInstance)) != null)
                            break;
            }
            if (asset != null) s_Loaded[key] = asset;
            return asset;
        }

        /// <summary>Every live object of the type, inactive ones and prefabs included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.s_Live.Where(o => !o.m_Destroyed && o is T).Cast<T>().ToArray(); }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly List<string> m_Bundles = new List<string>();
        public string[] GetAllAssetBundles() { return m_Bundles.ToArray(); }
        public string[] GetAllAssetBundlesWithVariant() { return m_Bundles.Where(b => b.Contains('.')).ToArray(); }
    }

    /// <summary>Done at once: the stand-in bundle reads its asset when asked.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; m_IsDone = true; }
        public Object asset { get; private set; }
    }

    public class AssetBundle : Object
    {
        readonly List<string> m_Paths = new List<string>();
        AssetBundleManifest m_Manifest;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        /// <summary>Reads the stand-in format described at the top of this file; null when the data is not a bundle.</summary>
        internal static AssetBundle FromBytes(byte[] data)
        {
            var lines = new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd()
                .Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
            if (lines.Count == 0 || !lines[0].StartsWith("AssetBundle ")) return null;
            var bundle = new AssetBundle { name = lines[0].Substring(12).Trim() };
            foreach (var line in lines.Skip(1))
            {
                if (line.StartsWith("bundle "))
                {
                    if (bundle.m_Manifest == null) bundle.m_Manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
                    bundle.m_Manifest.m_Bundles.Add(line.Substring(7).Trim());
                }
                else bundle.m_Paths.Add(line);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (m_Manifest != null && string.Equals(name, m_Manifest.name, StringComparison.OrdinalIgnoreCase))
                return type.IsAssignableFrom(typeof(AssetBundleManifest)) ? m_Manifest : null;
            var path = m_Paths.FirstOrDefault(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));
            if (path == null) return null;
            var key = type.FullName + ":" + path;
            Object asset;
            if (m_Loaded.TryGetValue(key, out asset) && asset) return asset;
            asset = AssetFiles.Prefab(path, type);
            var file = Path.GetFullPath(Path.Combine(Application.dataPath, "..", path));
            if (asset == null && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && File.Exists(file))
                asset = AssetFiles.Load(file, type);
            if (asset != null) m_Loaded[key] = asset;
            return asset;
        }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(LoadAsset(name, type)); }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>The camera's twirl effect: nothing is drawn here; switching it on and off is logged.</summary>
    public class Twirl : UnityEngine.MonoBehaviour
    {
        public float angle = 50;

        void OnEnable() { UnityEngine.Debug.Log("Twirl on, angle " + angle); }
        void OnDisable() { UnityEngine.Debug.Log("Twirl off, angle " + angle); }
    }
}
