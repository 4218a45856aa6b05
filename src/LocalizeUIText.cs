/*
 * Fills the sibling UI Text from a localization key: Start resolves the serialized key, and the
 * Set overloads switch keys later. The single-key Set searches through Localize and leaves both
 * text and key untouched on a miss. The module overloads look up one named module and log a
 * warning when it returns null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ULocalization;

[RequireComponent(typeof(Text))]
public class LocalizeUIText : MonoBehaviour
{
    [SerializeField]
    private String _key = string.Empty;

    void Start()
    {
        ResetText();
    }

    public void ResetText()
    {
        Set(_key);      
    }

    public string key
    {
        get { return _key; }
    }

    String GetValue(String moduleName, String key)
    {
        return Localize.GetValueFromModule(moduleName, key);
    }

    public void Set(String key)
    {
        string moduleName;
        string value;
        if (Localize.TryGetValue(key, out value, out moduleName))
        {
            _key = key;
            GetComponent<Text>().text = value;
        }
    }

    public void Set(String moduleName, String key)
    {
        _key = key;
        String value = GetValue(moduleName, key);
        if (value == null)
        {
            Debug.LogWarningFormat("value not found for module:{0},key:{1}", moduleName, key);
            return;
        }
        GetComponent<Text>().text = value;
    }

    public void Set(String moduleName, String key, params object[] ps)
    {
        _key = key;
        String value = GetValue(moduleName, key);
        if (value == null)
        {
            Debug.LogWarningFormat("value not found for module:{0},key:{1}", moduleName, key);
            return;
        }
      
        // The value is used as a composite format string, so "Score {0}" with ps = (12) shows
        // "Score 12".
        GetComponent<Text>().text = String.Format(value, ps);
    }
}
