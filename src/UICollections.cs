/*
 * Maps serialized string keys to GameObjects for lookup at runtime. The map is rebuilt each time
 * Unity deserializes the component, and a duplicate key throws at that point; nothing is written
 * back on serialization.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UICollections : MonoBehaviour, ISerializationCallbackReceiver
{
    [Serializable]
    public class UIReference
    {
        [SerializeField]
        string _key;
        [SerializeField]
        GameObject _target;

        public string key { get { return _key; } }
        public GameObject gameObject { get { return _target; } }

        public bool isAlive { get { return gameObject != null; } }
    }

    [SerializeField]
    List<UIReference> _references = new List<UIReference>();

    Dictionary<string, GameObject> _referenceMap;

    /// <summary>
    /// Entries whose target is missing still get a key, mapped to null.
    /// </summary>
    public void OnAfterDeserialize()
    {
        _referenceMap = new Dictionary<string, GameObject>();
        for (int i = 0; i < _references.Count; i++)
        {
            var key = _references[i].key;
            if (_referenceMap.ContainsKey(key))
            {
                throw new Exception("dupliate key:" + key);
            }
            _referenceMap.Add(key, _references[i].gameObject);
        }
    }

    public int Count { get { return _referenceMap.Count; } }

    public void OnBeforeSerialize()
    {
    }

    /// <summary>
    /// Tells an unknown key apart from a key whose object is missing, logs an error for either and
    /// returns null.
    /// </summary>
    public Component GetComponent(string key, Type type)
    {
        if (_referenceMap.ContainsKey(key))
        {
            var go = _referenceMap[key];
            if (go == null)
            {
                Debug.LogError("Missing reference :" + key,this.gameObject);
                return null;
            }
            return _referenceMap[key].gameObject.GetComponent(type);
        }
        Debug.LogError(gameObject.name + ",UICollections not contains :" + key,this.gameObject);
        return null;
    }

    /// <summary>
    /// Unlike GetComponent, this returns null for a missing object without logging.
    /// </summary>
    public GameObject Get(string key)
    {
        if (_referenceMap.ContainsKey(key))
        {
            return _referenceMap[key];
        }
        Debug.LogError(gameObject.name + ",UICollections not contains :" + key,this.gameObject);
        return null;
    }
}
