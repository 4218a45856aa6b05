using UnityEngine;

[RequireComponent(typeof(UIScene))]
public class UISceneEventDispatcher : MonoBehaviour {
    /// <summary>
    /// Also registers inactive transition components, whose own Awake has not run yet.
    /// </summary>
    void Awake() {
        var events = GetComponentsInChildren<UIPageTransitionEvent>(true);
        for (int i = 0; i < events.Length; i++) {
            events[i].Register();
        }
    }
}
