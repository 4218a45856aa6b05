/*
 * Keeps a GUID-to-path dictionary in a ScriptableObject asset, since Unity does not serialize
 * dictionaries. Before saving, the dictionary is flattened into a list of pairs, and after loading
 * the dictionary is rebuilt from that list. A static accessor finds the instance, which is either
 * set by OnEnable or loaded from Resources. This lets the static GuidToPath lookup run without an
 * object reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssetGuidCache : ScriptableObject, ISerializationCallbackReceiver {
    [Serializable]
    class Pair {
        public string guid;
        public string path;
    }
    static AssetGuidCache _singleton;
    [SerializeField] List<Pair> _caches = new List<Pair>();

    Dictionary<string, string> _cacheMap = new Dictionary<string, string>();

    /// <summary>
    /// Throws when no instance has been enabled and no asset named guidCache exists under a
    /// Resources folder.
    /// </summary>
    internal static AssetGuidCache Singleton {
        get {
            if (_singleton == null) {
                _singleton = Resources.Load<AssetGuidCache>("guidCache");
                if (_singleton == null) {
                    throw new Exception("AssetGuidCache should be loaded first");
                }
            }
            return _singleton;
        }
    }

    /// <summary>
    /// An unknown GUID yields an empty string, never null.
    /// </summary>
    public static string GuidToPath(string guid) {
        string r;
        if (!Singleton._cacheMap.TryGetValue(guid, out r)) {
            r = string.Empty;
        }
        return r;
    }

    public bool Contains(string guid) {
        return _cacheMap.ContainsKey(guid);
    }

    /// <summary>
    /// Dictionary.Add throws for a GUID that is already present.
    /// </summary>
    public void Add(string guid, string path) {
        _cacheMap.Add(guid, path);
    }

    public void Remove(string guid) {
        _cacheMap.Remove(guid);
    }

    void OnEnable() {
        _singleton = this;
    }

    public void OnBeforeSerialize() {
        _caches.Clear();
        foreach (var guid in _cacheMap.Keys) {
            var pair = new Pair();
            pair.guid = guid;
            pair.path = _cacheMap[guid];
            _caches.Add(pair);
        }
    }

    public void OnAfterDeserialize() {
        _cacheMap.Clear();
        for (int i = 0; i < _caches.Count; i++) {
            _cacheMap.Add(_caches[i].guid, _caches[i].path);
        }
    }
}
