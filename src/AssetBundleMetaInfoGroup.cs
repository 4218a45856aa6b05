/*
 * Records, in a form Unity can serialize, which asset paths belong to each asset bundle name.
 */
using UnityEngine;
using System.Collections.Generic;
using AssetBundles;

[System.Serializable]
public class AssetBundleMetaInfoGroup
{
    [SerializeField] List<AssetBundleMetaInfo> _infos = new List<AssetBundleMetaInfo>();

    [System.Serializable]
    public class AssetBundleMetaInfo
    {
        [SerializeField] string _assetbundleName;
        [SerializeField] List<string> _assetPaths = new List<string>();

        public string assetbundleName
        {
            get { return _assetbundleName; }
            set { _assetbundleName = value; }
        }

        public List<string> assetPaths
        {
            get { return _assetPaths; }
        }
    }

    public List<AssetBundleMetaInfo> allMetas
    {
        get { return _infos; }
    }

    /// <summary>
    /// Entries are merged by exact bundle name, creating a new entry on first use. Paths are
    /// appended without removing duplicates, so adding the same paths twice lists them twice.
    /// </summary>
    public void AddBuild(string assetBundleName, string[] paths)
    {
        var existInfo = _infos.Find(obj => obj.assetbundleName == assetBundleName);
        if (existInfo == null)
        {
            existInfo = new AssetBundleMetaInfo();
            existInfo.assetbundleName = assetBundleName;
            _infos.Add(existInfo);
        }
        existInfo.assetPaths.AddRange(paths);
    }
}
