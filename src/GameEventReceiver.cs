/*
 * Subscribes its onFire UnityEvent to the global event manager under eventName, and unsubscribes
 * on destroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameEventReceiver : MonoBehaviour {
    public string eventName;
    public UnityEvent onFire;
    bool _registed;
    void Awake() {
        Register();
    }

    /// <summary>
    /// The guard lets both this Awake and the manager's Awake call Register without a
    /// duplicate-registration exception.
    /// </summary>
    public void Register() {
        if (_registed) {
            return;
        }
        if (string.IsNullOrEmpty(eventName)) {
            return;
        }
        _registed = true;
        GameEventManager.Singleton.Register(eventName, OnFire);
    }

    void OnDestroy() {
        if (GameEventManager.Singleton != null) {
            GameEventManager.Singleton.Unregister(eventName, OnFire);
        }
    }

    void OnFire() {
        onFire.Invoke();
    }
}
