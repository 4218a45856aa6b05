/*
 * A global string-named event bus. GameEventManager maps each name to a list of UnityActions, and
 * GameEventFirer forwards Fire calls to it. The manager is found in the scene with
 * FindObjectOfType and cached. On Awake, the manager registers every receiver already present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameEventFirer:MonoBehaviour {
    public void Fire(string  eventName) {
        GameEventManager.Singleton.Fire(eventName);
    }
}
public class GameEventManager : MonoBehaviour {
    static GameEventManager _singleton;
    Dictionary<string, List<UnityAction>> _eventMap = new Dictionary<string, List<UnityAction>>();
    void Awake() {
        var receivers = FindObjectsOfType<GameEventReceiver>();
        foreach (var receiver in receivers) {
            receiver.Register();
        }
    }

    public static GameEventManager Singleton {
        get {
            if (_singleton == null) {
                _singleton = FindObjectOfType<GameEventManager>();
            }
            return _singleton;
        }
    }

    /// <summary>
    /// Adding an equal delegate twice under one name throws.
    /// </summary>
    public void Register(string eventName, UnityAction evt) {
        if (!_eventMap.ContainsKey(eventName)) {
            _eventMap.Add(eventName, new List<UnityAction>());
        }
        if (_eventMap[eventName].Contains(evt)) {
            throw new Exception("Alreay register this event to " + eventName);
        }
        _eventMap[eventName].Add(evt);
    }

    /// <summary>
    /// Handlers run in registration order. A name never registered logs an error, while a name
    /// whose list was emptied by Unregister fires nothing, silently.
    /// </summary>
    public void Fire(string eventName) {
        if (!_eventMap.ContainsKey(eventName)) {
            Debug.LogError("No event handler for :" + eventName);
            return;
        }
        var list = _eventMap[eventName];
        for (int i = 0; i < list.Count; i++) {
            list[i]();
        }
    }

    public void Unregister(string eventName, UnityAction evt) {
        if (!_eventMap.ContainsKey(eventName)) {
            return;
        }
        _eventMap[eventName].Remove(evt);
    }

    public void Clear() {
        _eventMap.Clear();
    }
}
