/*
 * Switches a GameObject between named statuses, each of which may carry an Enter and a Leave
 * UnityEvent. Assigning status fires Leave on the old status and Enter on the new one. Statuses
 * are authored in the serialized _statusList, and each Status keeps its entries in a serialized
 * _events list. After deserialization both levels rebuild dictionaries from those lists, and all
 * lookups go through those dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class UIStatusControl : MonoBehaviour, ISerializationCallbackReceiver
{
    [Serializable]
    public class Status : ISerializationCallbackReceiver
    {
        [SerializeField]
        private string _name;

        [SerializeField, Obsolete]
        private UnityEvent _event;

        [SerializeField]
        private List<StatusEventEntry> _events = new List<StatusEventEntry>();

        /// <summary>
        /// Lookup by event type, rebuilt from _events after deserialization, since Unity does not
        /// serialize dictionaries.
        /// </summary>
        private Dictionary<StatusEventType, StatusEventEntry> _eventMap =
            new Dictionary<StatusEventType, StatusEventEntry>();

        public string name { get { return _name; } }
        public int eventCount { get { return _eventMap.Count; } }

         
        public bool Contains(StatusEventType type)
        {
            return _eventMap.ContainsKey(type);
        }

        public StatusEventEntry EnsureEntry(StatusEventType type)
        {
            if (_eventMap.ContainsKey(type))
            {
                return _eventMap[type];
            }
            // A new entry goes into both the serialized list and the lookup, so it is saved and
            // can be found at once.
            var entry = new StatusEventEntry(type);
            _events.Add(entry);
            _eventMap.Add(type, entry);
            return entry;
        }

        public StatusEventEntry GetEntry(StatusEventType type)
        {
            return _eventMap[type];
        }

        /// <summary>
        /// A repeated event type in _events makes Add throw here, so each type may appear only once
        /// per status.
        /// </summary>
        public void OnAfterDeserialize()
        {
            _eventMap.Clear();
            foreach (var se in _events)
            {
                _eventMap.Add(se.eventType, se);
            }
        }

        public void OnBeforeSerialize()
        {
        }
    }

    public enum StatusEventType
    {
        Enter,
        Leave
    }

    [Serializable]
    public class StatusEventEntry
    {
        [SerializeField]
        private StatusEventType _eventType;

        [SerializeField]
        private UnityEvent _event;

        [SerializeField]
        private string _targetStatus;

        public StatusEventType eventType { get { return _eventType; } }

        public UnityEvent evt { get { return _event; } }

         

        public StatusEventEntry(StatusEventType type)
        {
            _eventType = type;
            _event = new UnityEvent();
        }
    }


    [SerializeField]
    [HideInInspector]
    private List<Status> _statusList;

    private Dictionary<string, Status> _statusMap = new Dictionary<string, Status>();

    private string _status;

    private List<StatusTransition> _transitions = new List<StatusTransition>();

    public string status
    {
        get { return _status; }
        set
        {
            // An unknown name throws before anything changes. Assigning the current status again
            // fires no events.
            if (!_statusMap.ContainsKey(value))
            {
                throw new Exception("Cant find status:" + value);
            }
            if (_status == value)
            {
                return;
            }
            var from = _status;
            // _status is updated before the events fire, so listeners already read the new value.
            // For example, going from A to B calls A's Leave, then B's Enter. On the first
            // assignment the old value is null, so only Enter fires.
            _status = value;
            InvokeEventByType(from, StatusEventType.Leave);
            InvokeEventByType(value, StatusEventType.Enter);
        }
    }


    /// <summary>
    /// Pairs a source status name with a target status name. Instances are created through
    /// AddTransition and kept in _transitions.
    /// </summary>
    [Serializable]
    public class StatusTransition
    {
        [SerializeField]
        private string _fromStatus;

        [SerializeField]
        private string _toStatus;

        [SerializeField]
        private UnityAction _event;

        public string fromStatus { get { return _fromStatus; } }

        public string toStatus { get { return _toStatus; } }

        public StatusTransition(string from, string to)
        {
            _fromStatus = from;
            _toStatus = to;
        }
    }

    private StatusTransition AddTransition(string from, string to)
    {
        var transition = new StatusTransition(from, to);
        _transitions.Add(transition);
        return transition;
    }

    private void InvokeEventByType(string statusName, StatusEventType type)
    {
        if (statusName == null)
        {
            return;
        }
        var status = _statusMap[statusName];
        // A status without an entry of this type is skipped, because GetEntry would throw on the
        // missing key.
        if (!status.Contains(type))
        {
            return;
        }
        status.GetEntry(type).evt.Invoke();
    }

    public Status GetStatus(string statusName)
    {
        return _statusMap[statusName];
    }

    public string[] GetAllStatusNames()
    {
        // Names come from the dictionary, so their order may differ from the order in _statusList.
        return _statusMap.Keys.ToArray();
    }

    public void OnAfterDeserialize()
    {
        // Rebuilds the name lookup from the serialized list. Two statuses with the same name make
        // Add throw.
        _statusMap.Clear();
        foreach (var status in _statusList)
        {
            _statusMap.Add(status.name, status);
        }
    }

    public void OnBeforeSerialize()
    {

    }
}
