/*
 * Carries an identifier string and string parameters for a UI object, and passes each instance to
 * the static onLoaded hook on Awake. Unity cannot serialize a Dictionary, so the parameters are
 * stored as parallel name and value lists and copied into the dictionary on deserialization.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class UIIdentifier : MonoBehaviour, ISerializationCallbackReceiver
{
    public static System.Action<UIIdentifier> onLoaded;

    [SerializeField]
    string _identifier;
    Dictionary<string, string> _params = new Dictionary<string, string>();
    [SerializeField]
    List<string> _pNames = new List<string>();
    [SerializeField]
    List<string> _pValues = new List<string>();

    void Awake()
    {
        if (onLoaded != null)
        {
            onLoaded(this);
        }
    }

    /// <summary>
    /// Copies both lists and then rebuilds the dictionary; in play mode it logs an error but still
    /// copies.
    /// </summary>
    public void CopyFrom(UIIdentifier id)
    {
        if (Application.isPlaying)
        {
            Debug.LogError("set_id only can be called in editorMode");
        }
        _identifier = id.ID;
        _pNames.Clear();
        _pValues.Clear();
        for (int i = 0; i < id._pNames.Count; i++)
        {
            _pNames.Add(id._pNames[i]);
        }
        for (int i = 0; i < id._pValues.Count; i++)
        {
            _pValues.Add(id._pValues[i]);
        }
        OnAfterDeserialize();
    }

    public string ID { get { return _identifier; } }

    public string Get(string key)
    {
        if (!Contains(key))
        {
            return null;
        }
        return _params[key];
    }

    public int paramsCount { get { return _params.Count; } }

    public bool Contains(string key)
    {
        return _params.ContainsKey(key);
    }

    /// <summary>
    /// Pairs entries only up to the length of the shorter list, and a repeated name keeps its last
    /// value; example: names a, b, a with values 1, 2, 3 give a=3 and b=2.
    /// </summary>
    public void OnAfterDeserialize()
    {
        _params.Clear();
        for (int i = 0; i < _pNames.Count && i < _pValues.Count; i++)
        {
            _params[_pNames[i]] = _pValues[i];
        }
    }

    public void OnBeforeSerialize()
    {
        _pNames.Clear();
        _pValues.Clear();
        foreach (var m in _params)
        {
            _pNames.Add(m.Key);
            _pValues.Add(m.Value);
        }
    }
}
