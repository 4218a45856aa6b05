/*
 * Loads UI assemblies through loaders set by the caller, caches them by path, and drives the
 * per-frame update of assemblies whose visibility changed. Load and LoadAsync check the cache
 * first, then call loader or loaderAsync, store the result, name it after the file and parent it
 * to the current scene or to the first canvas found. MarkDirty collects assemblies, and LateUpdate
 * on a single persistent instance calls UpdateIfDirty on each one and clears the set. The same
 * instance also hosts the show and load coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;

public class UIAssemblyCache : MonoBehaviour
{
    private static Dictionary<string, UIAssembly> _cache = new Dictionary<string, UIAssembly>();

    public static Func<string, UIAssembly> loader;
    public static Action<string, AsyncAction> loaderAsync;


    public enum LoadMode
    {
        /// <summary>
        /// 直接加载,强烈建议不要使用这个模式
        /// </summary>
        Direct,
        /// <summary>
        /// 自定义
        /// </summary>
        Custom
    }

    public static LoadMode loadMode
    {
        get;
        set;
    }

    /// <summary>
    /// Returns Custom whatever loadMode holds.
    /// </summary>
    public static LoadMode actualLoadMode
    {
        get
        {
            return LoadMode.Custom;
        }
    }

    /// <summary>
    /// A destroyed assembly compares equal to null in Unity, so its stale entry is removed and
    /// reported as missing.
    /// </summary>
    public static UIAssembly Get(string path)
    {
        if (path == null)
        {
            throw new Exception("Page name can not be null!");
        }
        if (_cache.ContainsKey(path))
        {
            var ui = _cache[path];
            if (ui == null)
            {
                _cache.Remove(path);
                return null;
            }
            return ui;
        }
        return null;
    }

    private static void AddToCache(string path, UIAssembly ui)
    {
        if (path == null)
        {
            throw new Exception("Page name can not be null!");
        }
        if (_cache.ContainsKey(path))
        {
            _cache[path] = ui;
            return;
        }
        _cache.Add(path, ui);
    }

    /// <summary>
    /// The canvas is searched once, and searched again only after the found canvas has been
    /// destroyed.
    /// </summary>
    static Canvas _canvas;
    public static Canvas canvas
    {
        get
        {
            if (_canvas == null)
            {
                _canvas = GameObject.FindObjectOfType<Canvas>();
            }
            return _canvas;
        }
    }

    public static bool debugOn = true;

    /// <summary>
    /// The returned action completes with the cached assembly, or with null when loading failed;
    /// the elapsed time is logged only while debugOn is set.
    /// </summary>
    public static AsyncAction LoadAsync(string path)
    {
        Debug.Log("load ui async at " + path);
        var startTime = DateTime.Now;
        var req = new AsyncAction();
        Instance.StartCoroutine(_LoadAsync(path, () =>
       {
           if (debugOn)
           {
               Debug.Log("cost time:" + (DateTime.Now - startTime).TotalSeconds);
           }
           req.Complete(UIAssemblyCache.Get(path));
       }));
        return req;
    }

    private static IEnumerator _LoadAsync(string path, Action onDone)
    {
        var req = new UIActionOp();
        if (req.keepWaiting)
        {
            yield return req;
        }
        if (req.isCanceled)
        {
            onDone();
            yield break;
        }
        // An assembly that is already cached completes at once without calling the loader.
        var ui = Get(path);
        if (ui != null)
        {
            onDone();
            yield break;
        }

        // req serves as a latch: Wait before the loader is called and Pulse in its callback, so
        // the yield below holds until the loader's callback has run.
        Action runtimeLoad = () =>
       {
           req.Wait();
           var action = new AsyncAction();
           loaderAsync(path, action);
           action.OnCompleted(() =>
           {
               // A result that is not a UIAssembly counts as a failure and is not cached.
               ui = action.value as UIAssembly;
               if (ui == null)
               {
                   Debug.LogError("Load Assembly failed:" + path);
               }
               else
               {
                   AddToCache(path, ui);
               }
               req.Pulse();
           });
       };
        runtimeLoad();
        yield return req;
        if (ui == null)
        {
            onDone();
            yield break;
        }
        // Example: path UI/Main.prefab names the object Main.
        ui.name = System.IO.Path.GetFileNameWithoutExtension(path);
        AttachUIToCurrentScene(ui);
        onDone();
    }

    /// <summary>
    /// Synchronous counterpart of LoadAsync; Add cannot collide here because Get has already
    /// removed any destroyed entry for this path.
    /// </summary>
    public static UIAssembly Load(string path)
    {
        UIAssembly ui = Get(path);
        if (ui != null)
        {
            return ui;
        }
        Debug.Log("load ui at " + path);

        ui = LoadWithCustom(path);
        if (ui == null)
        {
            return null;
        }
        _cache.Add(path, ui);
        ui.name = System.IO.Path.GetFileNameWithoutExtension(path);
        AttachUIToCurrentScene(ui);
        return ui;
    }

    /// <summary>
    /// Throws when no loader has been set.
    /// </summary>
    static UIAssembly LoadWithCustom(string path)
    {
        if (loader == null)
        {
            throw new Exception("An custom loader should be set for UIManager in runtime");
        }
        return loader(path);
    }

    /// <summary>
    /// With no current scene, the assembly goes under the found canvas and keeps its local
    /// position, rotation and scale.
    /// </summary>
    private static void AttachUIToCurrentScene(UIAssembly ui)
    {
        if (UISceneManager.current == null)
        {
            ui.transform.SetParent(canvas.transform, false);
            return;
        }
        UISceneManager.current.AddUI(ui);
    }

    static UIAssemblyCache _instance;

    /// <summary>
    /// Created on first access on a new GameObject; Awake keeps it across scene loads.
    /// </summary>
    public static UIAssemblyCache Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("UIManager").AddComponent<UIAssemblyCache>();
            }
            return _instance;
        }
    }

    static HashSet<UIAssembly> _dirtyAssembly = new HashSet<UIAssembly>();
    public static void MarkDirty(UIAssembly assembly)
    {
        if (_dirtyAssembly.Contains(assembly)) return;
        _dirtyAssembly.Add(assembly);
    }

    /// <summary>
    /// Running in LateUpdate applies all Show and Hide calls of the frame together, so only each
    /// assembly's final target matters; destroyed assemblies are skipped.
    /// </summary>
    void LateUpdate()
    {
        for (int i = 0; i < _dirtyAssembly.Count; i++)
        {
            var dirty = _dirtyAssembly.ElementAt(i);
            if (dirty == null) continue;
            dirty.UpdateIfDirty();
        }
        _dirtyAssembly.Clear();
    }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Forces the instance into existence at startup, so its LateUpdate runs even before any code
    /// asks for it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void MakeInstance()
    {
        var ins = Instance;
    }
}
