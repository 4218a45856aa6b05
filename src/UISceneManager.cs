/*
 * Static registry of UIScene objects keyed by their GameObject name, with one of them marked as
 * current.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// 场景管理者。
/// </summary>
public class UISceneManager
{
    private static UIScene _current;

    private static Dictionary<string, UIScene> _scenes = new Dictionary<string, UIScene>();

    public static UIScene current
    {
        get
        {
            // On first use, every UIScene found by Resources.FindObjectsOfTypeAll, including
            // inactive ones, is registered. Each one active in the hierarchy is then made current
            // in turn, so the last active one wins. If none is active, the scan repeats on the
            // next read.
            if (_current == null)
            {
                UIScene[] scenes = Resources.FindObjectsOfTypeAll<UIScene>();
                foreach (var scene in scenes)
                {
                    RegisterScene(scene);
                }
                for (int i = 0; i < scenes.Length; i++)
                {
                    if (scenes[i].gameObject.activeInHierarchy)
                    {
                        RegisterScene(scenes[i]);
                        SetActiveScene(scenes[i].name);
                    }
                }
            }
            return _current;
        }
    }

    /// <summary>
    /// Destroyed Unity objects compare equal to null, so entries for them are left out.
    /// </summary>
    public static UIScene[] scenes { get { return _scenes.Values.Where(arg => arg != null).ToArray(); } }

    public static void RegisterScene(UIScene scene)
    {
        Debug.Log("RegisterScene:"+scene.name);
        // A scene with an already registered name replaces the earlier one.
        if (_scenes.ContainsKey(scene.name))
        {
            _scenes[scene.name] = scene;
        }
        else
        {
            _scenes.Add(scene.name, scene);
        }
    }

    public static void UnregisterScene(UIScene scene)
    {
        Debug.Log("UnRegisterScene:"+scene.name);
        _scenes.Remove(scene.name);
    }

    public static void SetActiveScene(string sceneName)
    {
        if (!_scenes.ContainsKey(sceneName))
        {
            // Unknown names throw here, and the message includes the registry size.
            throw new System.Exception("Unexist scene:"+sceneName+",scenecount = "+_scenes.Count);
        }
        _current = _scenes[sceneName];
    }

    public static UIScene GetScene(string sceneName)
    {
        return _scenes[sceneName];
    }

     

}
