/*
 * An asset holding a serialized array of ScriptableObject references.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PreloadAssets")]
public class PreloadAssets:ScriptableObject {
 [SerializeField] ScriptableObject[] _assets;
}
