/*
 * Runs the boot scene: it initializes the "v2" asset bundles, loads them all, then jumps to the
 * "Main" scene. When the system language is Chinese, a splash CanvasGroup fades in over 0.5
 * seconds and the jump waits until at least 3 seconds have passed since Start. For other languages
 * the splash is hidden and the jump happens as soon as loading ends.
 */
using UnityEngine;
using System.Collections;
using UAnimation;

public class Boot : MonoBehaviour {

    [SerializeField]
    private CanvasGroup _root;

    public static bool IsChineseVersion {
        get {
            var lang = Application.systemLanguage;

            if (lang == SystemLanguage.Chinese ||
                lang == SystemLanguage.ChineseSimplified ||
                lang == SystemLanguage.ChineseTraditional)
                {
                return true;
                }
            return false;
        }
    }

    void Awake() {
        if (IsChineseVersion) {
            _root.alpha = 0;
        } else {
            _root.gameObject.SetActive(false);
        }
    }

	IEnumerator Start () {
        if (IsChineseVersion) {
            Tween.Make(_root.gameObject, true)
                .GroupAlphaTo(0, 1)
                .Duration(0.5f)
                .Go();
        }

        float time = Time.time;

        // Initialize AssetBundles
		yield return UAssets.Initialize( new[] { "v2" } );

        yield return UAssets.LoadAllAssetBundles( error => Debug.LogError(error) );

        if (IsChineseVersion) {
            // The 3 seconds include loading time; for example, 1 second of loading leaves 2
            // seconds of waiting, and 4 seconds of loading leaves none.
            while (Time.time - time < 3) {
                yield return null;
            }
        }
        
        SceneJumpManager.JumpTo("Main");
    }

    /// <summary>
    /// Unity calls this after the first scene loads, whether or not any object in the scene refers
    /// to it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void Launch() {
        IllegalWordDetection.LoadDefault();
    }

}
