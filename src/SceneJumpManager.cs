/*
 * Runs scene changes as coroutines on a persistent manager object. It keeps a static stack of
 * scene names for Back and a static map of per-scene SceneConfig callbacks. A jump first runs the
 * source's PreLeave, the target's PreJump and the source's PreFreeRes hooks. Each hook may call
 * Wait on the shared SceneJumpOp to hold the coroutine until Pulse, or Cancel to abort. The target
 * is then loaded while progress is reported, activated, and followed by the Leave and Jumped
 * hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Optional callbacks for one scene; each Invoke method skips a null delegate.
/// </summary>
public class SceneConfig {
    public Action<SceneJumpOp> onPreSceneJump;
    public Action<SceneJumpOp> onSceneJumped;
    public Action<SceneJumpOp> onSceneLeave;
    public Action<SceneJumpOp> onPreSceneLeave;
    public Action<SceneJumpOp> onPreFreeRes;
    public Action<SceneJumpOp> onProgressUpdate;

    public void InvokeLeave(SceneJumpOp op) {
        if (onSceneLeave != null) {
            onSceneLeave(op);
        }
    }

    public void InvokePreFreeRes(SceneJumpOp op) {
        if (onPreFreeRes != null) {
            onPreFreeRes(op);
        }
    }

    public void InvokePreJump(SceneJumpOp op) {
        if (onPreSceneJump != null) {
            onPreSceneJump(op);
        }
    }

    public void InvokeJumped(SceneJumpOp op) {
        if (onSceneJumped != null) {
            onSceneJumped(op);
        }
    }

    public void InvokePreLeave(SceneJumpOp op) {
        if (onPreSceneLeave != null) {
            onPreSceneLeave(op);
        }
    }

    public void InvokeProgressUpdate(SceneJumpOp op) {
        if (onProgressUpdate != null) {
            onProgressUpdate(op);
        }
    }

}

public class SceneJumpManager : MonoBehaviour {
    static SceneJumpManager _instance;
    /// <summary>
    /// Survives scene loads and seeds the stack with the scene that is active when the manager
    /// wakes.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(gameObject);
        _sceneStack.Add(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Static, so configs and the stack outlive any single manager instance.
    /// </summary>
    static Dictionary<string, SceneConfig> _sceneConfigs = new Dictionary<string, SceneConfig>();
    static List<string> _sceneStack = new List<string>();
    public static void ResetStack() {
        _sceneStack.Clear();
        _sceneStack.Add(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Unlike ResetStack, this leaves the stack empty, so current returns null and Back does
    /// nothing until a jump pushes a scene.
    /// </summary>
    public static void Reset() {
        _sceneConfigs.Clear();
        _sceneStack.Clear();
    }
    /// <summary>
    /// One config per scene name; registering the name again throws until UnregConfig removes the
    /// first.
    /// </summary>
    public static void RegConfig(string sceneName, SceneConfig config) {
        if (_sceneConfigs.ContainsKey(sceneName)) {
            throw new Exception("Already register a config for scene:" + sceneName);
        }
        _sceneConfigs.Add(sceneName, config);
    }

    public static SceneConfig GetConfig(string sceneName) {
        if (_sceneConfigs.ContainsKey(sceneName)) {
            return _sceneConfigs[sceneName];
        }
        return null;
    }

    public static bool UnregConfig(string sceneName) {
        return _sceneConfigs.Remove(sceneName);
    }

    public static void JumpTo(string toScene) {
        Instance.StartCoroutine(_Jump(null, toScene));
    }

    /// <summary>
    /// The most recently pushed scene name, or null when the stack is empty.
    /// </summary>
    public static string current {
        get {
            if (_sceneStack.Count == 0) {
                return null;
            }
            return _sceneStack[_sceneStack.Count - 1];
        }
    }

    public static void JumpTo(string[] keepingScene, string toScene) {
        Instance.StartCoroutine(_Jump(keepingScene, toScene));
    }

    static IEnumerator _Jump(string[] keepingScene, string toScene) {
        Debug.Log("<color=#FFFF00>[SceneJumpManager] Jump to " + toScene + "</color>");
        // The source is the active scene, which is not necessarily the top of the stack.
        var fromScene = SceneManager.GetActiveScene().name;
        var fromConfig = GetConfig(fromScene);
        var toConfig = GetConfig(toScene);
        SceneJumpOp op = new SceneJumpOp(fromScene, toScene);
        DateTime now = DateTime.Now;
        Debug.Log("[SceneJumpManager]PreLeave " + op.from);
        if (fromConfig != null) {
            fromConfig.InvokePreLeave(op);
        }
        // A hook that called Wait holds the coroutine here until something calls Pulse or Cancel.
        if (op.keepWaiting) {
            yield return op;
        }
        // Nothing has changed yet at this point, so canceling leaves the stack and the loaded
        // scenes as they were.
        if (op.IsCanceled) {
            yield break;
        }
        op.progress = 0.1F;
        if (toConfig != null) {
            toConfig.InvokeProgressUpdate(op);
        }

        Debug.Log("[SceneJumpManager]PreJump " + op.to);
        if (toConfig != null) {
            toConfig.InvokePreJump(op);
        }
        if (op.keepWaiting) {
            yield return op;
        }
        if (op.IsCanceled) {
            yield break;
        }
        op.progress = 0.2F;
        if (toConfig != null) {
            toConfig.InvokeProgressUpdate(op);
        }
        if (fromConfig != null) {
            fromConfig.InvokePreFreeRes(op);
        }
        if (op.keepWaiting) {
            yield return op;
        }
        if (op.IsCanceled) {
            yield break;
        }
        // With keepingScene, every loaded scene not listed is unloaded and the target is added
        // additively. For example, keeping UI while UI and Level1 are loaded unloads Level1 only.
        // Names are gathered first because unloading changes the scene indices.
        var toBeUnloadScenes = new List<string>();
        AsyncOperation asyncOp;
        if (keepingScene == null) {
            asyncOp = SceneManager.LoadSceneAsync(toScene, LoadSceneMode.Single);
            asyncOp.allowSceneActivation = false;
        } else {
            for (int i = 0; i < SceneManager.sceneCount; i++) {
                var s = SceneManager.GetSceneAt(i);
                if (keepingScene.Contains(s.name)) {
                    continue;
                }
                toBeUnloadScenes.Add(s.name);
            }
            foreach (var sceneName in toBeUnloadScenes) {
                SceneManager.UnloadScene(sceneName);
            }
            asyncOp = SceneManager.LoadSceneAsync(toScene, LoadSceneMode.Additive);
            asyncOp.allowSceneActivation = false;
        }
        // With activation off, Unity stops asyncOp.progress at 0.9, and this loop waits for that.
        // Each frame it maps load progress onto 0.2 and up, e.g. 0.5 gives 0.2 + 0.35 = 0.55.
        while (asyncOp.progress < 0.9F) {
            op.progress = 0.2F + asyncOp.progress * 0.7F;
            if (toConfig != null) {
                toConfig.InvokeProgressUpdate(op);
            }
            yield return null;
        }
        // Enabling activation lets the load finish; the coroutine resumes once the scene is loaded
        // and active.
        asyncOp.allowSceneActivation = true;
        yield return asyncOp;
        // Set explicitly so an additively loaded target becomes the active scene. The name is
        // pushed only after the load has finished.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(toScene));
        _sceneStack.Add(toScene);
        Debug.Log("[SceneJumpManager]Leaved " + op.from);
        if (fromConfig != null) {
            fromConfig.InvokeLeave(op);
        }
        Debug.Log("[SceneJumpManager]Jumped " + op.to);
        if (toConfig != null) {
            toConfig.InvokeJumped(op);
        }
        op.progress = 1F;
        if (toConfig != null) {
            toConfig.InvokeProgressUpdate(op);
        }
        Debug.Log("[SceneJumpManager]Time Cost :" + (DateTime.Now - now).TotalSeconds);
    }

    public static void Back() {
        Instance.StartCoroutine(_Back());
    }

    public static void Back(string[] keepingScene) {
        Instance.StartCoroutine(_Back(keepingScene));
    }

    /// <summary>
    /// Requires a non-empty stack; on an empty stack the index throws.
    /// </summary>
    static string PopScene() {
        var r = _sceneStack[_sceneStack.Count - 1];
        _sceneStack.RemoveAt(_sceneStack.Count - 1);
        return r;
    }

    /// <summary>
    /// Counts down from the top: 0 is current and 1 the scene below it. With [A, B, C], index 1
    /// gives B; an index past the bottom gives null.
    /// </summary>
    public static string GetPreScene(int index) {
        int i = _sceneStack.Count - index - 1;
        if (i < 0) {
            return null;
        }
        return _sceneStack[i];
    }

    /// <summary>
    /// Pops the current name first so current becomes the target. Each cancel below pushes the
    /// popped name back, restoring the stack.
    /// </summary>
    static IEnumerator _Back(string[] keepingScene = null) {
        if (GetPreScene(1) == null) {
            yield break;
        }
        string fromScene = PopScene();
        string toScene = current;
        var fromConfig = GetConfig(fromScene);
        var toConfig = GetConfig(toScene);
        DateTime now = DateTime.Now;
        SceneJumpOp op = new SceneJumpOp(fromScene, toScene);
        if (fromConfig != null) {
            fromConfig.InvokePreLeave(op);
        }
        if (op.keepWaiting) {
            yield return op;
        }
        if (op.IsCanceled) {
            _sceneStack.Add(fromScene);
            yield break;
        }
        op.progress = 0.1F;
        if (toConfig != null) {
            toConfig.InvokeProgressUpdate(op);
        }
        if (toConfig != null) {
            toConfig.InvokePreJump(op);
        }
        if (op.keepWaiting) {
            yield return op;
        }
        if (op.IsCanceled) {
            _sceneStack.Add(fromScene);
            yield break;
        }

        op.progress = 0.2F;
        if (toConfig != null) {
            toConfig.InvokeProgressUpdate(op);
        }

        if (fromConfig != null) {
            fromConfig.InvokePreFreeRes(op);
            if (op.keepWaiting) {
                yield return op;
            }
            if (op.IsCanceled) {
                _sceneStack.Add(fromScene);
                yield break;
            }
        }
        AsyncOperation asyncOp = null;
        if (keepingScene == null) {
            asyncOp = SceneManager.LoadSceneAsync(toScene, LoadSceneMode.Single);
            asyncOp.allowSceneActivation = false;
        } else {
            // Walks from the highest index down so that unloading a scene does not shift the
            // indices still to be visited.
            for (int i = SceneManager.sceneCount - 1; i >= 0; i--) {
                var s = SceneManager.GetSceneAt(i);
                if (keepingScene.Contains(s.name)) {
                    continue;
                }
                SceneManager.UnloadScene(s.name);
            }
            asyncOp = SceneManager.LoadSceneAsync(toScene, LoadSceneMode.Additive);
            asyncOp.allowSceneActivation = false;
        }
        while (asyncOp.progress < 0.9F) {
            op.progress = 0.2F + asyncOp.progress * 0.7F;
            if (toConfig != null) {
                toConfig.InvokeProgressUpdate(op);
            }
            yield return null;
        }

        asyncOp.allowSceneActivation = true;
        yield return asyncOp;

        // The target was already on the stack below the popped name, so nothing is pushed here.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(toScene));
        if (fromConfig != null) {
            fromConfig.InvokeLeave(op);
        }
        if (toConfig != null) {
            toConfig.InvokeJumped(op);
        }
        op.progress = 1F;
        if (toConfig != null) {
            toConfig.InvokeProgressUpdate(op);
        }
        Debug.Log("[SceneJumpManager]Time Cost :" + (DateTime.Now - now).TotalSeconds);
    }

    /// <summary>
    /// Creates a manager GameObject on first access; its Awake then pushes the active scene onto
    /// the stack.
    /// </summary>
    public static SceneJumpManager Instance {
        get {
            if (_instance == null) {
                _instance = new GameObject("SceneJumpManager").AddComponent<SceneJumpManager>();
            }
            return _instance;
        }
    }

}
