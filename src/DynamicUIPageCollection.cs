using UnityEngine;

[CreateAssetMenu(menuName = "DynamicUICollection")]
public class DynamicUIPageCollection : ScriptableObject, ISerializationCallbackReceiver {
    [SerializeField] [ObjectType(typeof(UIAssembly), false)] ObjectLightRef[] _uiPages;

    public string FindAssetPath(string fileName) {
        foreach (var i in _uiPages) {
            if (i.fileNameWithoutExtension == fileName) {
                return i.assetPath;
            }
        }
        return null;
    }

    public void OnAfterDeserialize() {

    }

    public void OnBeforeSerialize() {

    }
}
