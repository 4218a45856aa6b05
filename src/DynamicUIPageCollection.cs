/*
 * An asset listing UI pages as GUID-based light references. It finds a page's asset path by its
 * file name without extension and returns null when no page matches.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "DynamicUICollection")]
public class DynamicUIPageCollection : ScriptableObject, ISerializationCallbackReceiver {
    [SerializeField] [ObjectType(typeof(UIAssembly), false)] ObjectLightRef[] _uiPages;

    public string FindAssetPath(string fileName) {
        foreach (var page in _uiPages) {
            if (page.fileNameWithoutExtension == fileName) {
                return page.assetPath;
            }
        }
        return null;
    }

    public void OnAfterDeserialize() {

    }

    public void OnBeforeSerialize() {

    }
}
