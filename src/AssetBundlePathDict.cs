/*
 * Maps asset paths to the asset bundle that holds them. The map is built once from the meta group
 * and queried by path, falling back to parent folders when a file itself is not listed.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetBundlePathDict
{
    AssetBundleMetaInfoGroup _metaGroup;

    Dictionary<string, string> _pathToBundleName = new Dictionary<string, string>();

    public AssetBundlePathDict(AssetBundleMetaInfoGroup metaGroup)
    {
        _metaGroup = metaGroup;
    }

    public void Initialize()
    {
        foreach (var meta in _metaGroup.allMetas)
        {
            var bundleName = meta.assetbundleName;
            var allPath = meta.assetPaths;
            foreach (var assetPath in allPath)
            {
                // A path listed by two metas makes Add throw.
                _pathToBundleName.Add(assetPath, bundleName);
            }
        }
    }

    public string FindAssetBundleName(string assetPath)
    {
        if (string.IsNullOrEmpty(assetPath))
        {
            return null;
        }

        if (_pathToBundleName.ContainsKey(assetPath))
        {
            return _pathToBundleName[assetPath];
        }

        // Example: an unlisted "Assets/Ui/Hero/idle.png" tries "Assets/Ui/Hero", then "Assets/Ui",
        // and so on until an empty name returns null.
        var dir = Path.GetDirectoryName(assetPath);
        if (dir != null)
        {
            dir = dir.Replace('\\', '/');
        }
        return FindAssetBundleName(dir);
    }


}
