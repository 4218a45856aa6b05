/*
 * Static front for bundle loading, with a hidden persistent MonoBehaviour running its coroutines.
 * Initialize must finish first: it reads the meta JSON from streaming assets, builds the path
 * dictionary and sets up AssetBundleManager. LoadAllAssetBundles then loads every bundle, and only
 * after that can LoadAsset find a loaded bundle for a path. LoadInstantiate returns a clone of
 * what LoadAsset gives.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using AssetBundles;
using UnityEngine;
using Object = System.Object;

public class UAssets : MonoBehaviour
{
    static UAssets _instance;

    /// <summary>
    /// Created on first use and kept across scene loads, so every coroutine here runs on one
    /// object.
    /// </summary>
    private static UAssets mono
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("UAssets").AddComponent<UAssets>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public static Coroutine Initialize()
    {
        return mono.StartCoroutine(_Initialize());
    }

    public static Coroutine Initialize(params string[] activeVariants)
    {
        AssetBundleManager.ActiveVariants = activeVariants;
        return Initialize();
    }

    public static Coroutine LoadAllAssetBundles(Action<string> errorCallback)
    {
        return mono.StartCoroutine(_LoadAllAssetBundles(errorCallback));
    }

    private static IEnumerator _LoadAllAssetBundles(Action<string> errorCallback)
    {
        var ops = AssetBundleManager.LoadAllAssetBundles();
        while (ops.Count > 0)
        {
            // Walks backwards so RemoveAt never shifts an unvisited entry; with three ops,
            // removing index 2 leaves 1 and 0 in place.
            for (int i = ops.Count - 1; i >= 0; i--)
            {
                if (ops[i].IsDone())
                {
                    if (ops[i].hasError)
                    {
                        errorCallback(ops[i].error);
                    }
                    ops.RemoveAt(i);
                }
            }
            // Polls once per frame until every op is done; errors go to the callback but never
            // stop the remaining ops.
            yield return null;
        }
    }
    
    private static IEnumerator _Initialize()
    {
        var sourcePath = Application.streamingAssetsPath + "/";
        if (Application.isMobilePlatform == false || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            sourcePath = "file://" + sourcePath;
        }

        var www = new WWW(sourcePath + "AssetBundleMetas.json");
        
        yield return www;
        Debug.Log("Load " + sourcePath + "AssetBundleMetas.json");
        var metas = JsonUtility.FromJson<AssetBundleMetaInfoGroup>(www.text);
        // A null result stops initialization with an exception, before the dictionary or manager
        // is touched.
        if (metas == null)
        {
            throw new Exception("Can not load assetbundleMeta :" + sourcePath + "AssetBundleMetas.json");
        }

        var dict = new AssetBundlePathDict(metas);
        dict.Initialize();
        // Set only once Initialize has filled it, so LoadAsset depends on this coroutine having
        // reached this point.
        _pathDict = dict;

        AssetBundleManager.logMode = AssetBundleManager.LogMode.All;

        AssetBundleManager.BaseDownloadingURL = sourcePath;
        var op = AssetBundleManager.Initialize("AssetManifest");
        yield return op;
    }

    static AssetBundlePathDict _pathDict;

    public static T LoadAsset<T>(string assetPath) where T : UnityEngine.Object
    {
        var bundleName = _pathDict.FindAssetBundleName(assetPath);
        if (bundleName == null)
        {
            Debug.LogError("Can not find bundleName by assetPath = " + assetPath);
            return null;
        }

        string error;
        var loadBundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out error);
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError(error);
        }

        if (loadBundle == null || loadBundle.m_AssetBundle == null)
        {
            Debug.LogError("AssetBundle is null!:" + bundleName);
            return null;
        }

        // Bundle asset names are stored lowercase; the dictionary lookup above used the path as
        // given.
        assetPath = assetPath.ToLower();
        T asset = null;
        // A component cannot be loaded on its own, so a MonoBehaviour type is loaded as its prefab
        // GameObject and the component is taken from it.
        if (typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
        {
            var prefab = loadBundle.m_AssetBundle.LoadAsset<GameObject>(assetPath);
            asset = prefab == null ? null : prefab.GetComponent<T>();
        }
        else
        {
            asset = loadBundle.m_AssetBundle.LoadAsset<T>(assetPath);
        }
        if (asset == null)
        {
            Debug.LogErrorFormat("can not load asset from bundle:{0},by path = {1}", bundleName, assetPath);
        }
        return asset;
    }

    public static T LoadInstantiate<T>(string assetPath) where T : UnityEngine.Object
    {
        var asset = LoadAsset<T>(assetPath);
        if (asset == null)
        {
            return asset;
        }
        return Instantiate(asset);
    }
}
