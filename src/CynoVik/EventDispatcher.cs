/*
 * Named events editable in Unity. EventGroup holds a serialized list of EventEntry objects and
 * finds them by linear search on the name. Each entry runs a persisted function group and then one
 * runtime UnityAction. EventFirer is a component that fires events of its group by name. Entries
 * are created on demand through EnsureEntry, so a name appears once when only that method adds it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CynoVik {
    [System.Serializable]
    public class EventGroup {
        [SerializeField] List<EventEntry> _eventList = new List<EventEntry>();
        public void Clear() {
            _eventList.Clear();
        }

        public int Count {
            get {
                return _eventList.Count;
            }
        }

        public bool Contains(string eventName) {
            for (int i = 0; i < _eventList.Count; i++) {
                if (_eventList[i].eventName == eventName) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry with exactly this name, or null.
        /// </summary>
        public EventEntry FindEntry(string eventName) {
            for (int i = 0; i < _eventList.Count; i++) {
                if (_eventList[i].eventName == eventName) {
                    return _eventList[i];
                }
            }
            return null;
        }

        public EventEntry EnsureEntry(string eventName) {
            var entry = FindEntry(eventName);
            if (entry == null) {
                entry = new EventEntry(eventName);
                _eventList.Add(entry);
            }
            return entry;
        }

        /// <summary>
        /// An unknown name is ignored without a log.
        /// </summary>
        public void InvokeEvent(string eventName) {
            var evt = FindEntry(eventName);
            if (evt != null) {
                evt.Invoke();
            }
        }
    }

    [System.Serializable]
    public class EventEntry {
        [SerializeField] string _eventName;
        [SerializeField] FunctionGroupPersistent _persistentCalls;
        /// <summary>
        /// Not serialized, so runtime listeners do not survive a reload. Assigning onCall replaces
        /// the delegate; += through the property combines them.
        /// </summary>
        UnityAction _runtimeCall;

        public EventEntry(string eventName) {
            _eventName = eventName;
        }
        public string eventName {
            get {
                return _eventName;
            }
        }

        public FunctionGroupPersistent persistentCalls {
            get {
                if (_persistentCalls == null) {
                    _persistentCalls = new FunctionGroupPersistent();
                }
                return _persistentCalls;
            }
        }

        public UnityAction onCall {
            get {
                return _runtimeCall;
            }
            set {
                _runtimeCall = value;
            }
        }

        /// <summary>
        /// Persisted calls run before the runtime delegate.
        /// </summary>
        public void Invoke() {
            if (_persistentCalls != null) {
                _persistentCalls.Invoke();
            }
            if (onCall != null) {
                onCall();
            }
        }
    }

    public class EventFirer : MonoBehaviour {
        [SerializeField] EventGroup _events;
        public void Fire(string eventName) {
            _events.InvokeEvent(eventName);
        }
        /// <summary>
        /// Creates the group on first access. Fire reads the field directly, so it relies on the
        /// group having been deserialized or created here first.
        /// </summary>
        public EventGroup events {
            get {
                if (_events == null) {
                    _events = new EventGroup();
                }
                return _events;
            }
        }

        void OnDestroy() {
            _events = null;
        }
    }
}
