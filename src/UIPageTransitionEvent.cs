/*
 * Runs UnityEvents when the current UI scene switches pages. Each event is filtered by source and
 * target page IDs, and an empty ID matches any page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIPageTransitionEvent : MonoBehaviour {
    [Serializable]
    public class Event {
        public string fromPage;
        public string toPage;
        public UnityEvent onTransition;
    }

    [SerializeField] List<Event> _transitionEvents = new List<Event>();
    bool _registered;
    void Awake() {
        Register();
    }

    public void Register() {
        if (_registered) {
            return;
        }
        _registered = true;
        // Fires once for the current page with an empty source, so events with an empty fromPage
        // run at start. The guard keeps this call and the subscription from happening twice.
        OnPageTransition(string.Empty, UISceneManager.current.currentPageID);
        UISceneManager.current.onPageTransition += OnPageTransition;
    }

    void OnDestroy() {
        UISceneManager.current.onPageTransition -= OnPageTransition;
    }

    void OnPageTransition(string from, string to) {
        foreach (var e in _transitionEvents) {
            if (string.IsNullOrEmpty(e.fromPage) || e.fromPage == from) {
                if (string.IsNullOrEmpty(e.toPage) || e.toPage == to) {
                    e.onTransition.Invoke();
                }
            }
        }
    }
}
