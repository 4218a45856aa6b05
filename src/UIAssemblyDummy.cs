/*
 * Stands in for an assembly referenced by asset path. Show loads it, either synchronously or
 * through LoadAsync, reparents it under this object at the local origin and shows it, while Hide
 * hides it if it has been loaded. A Hide that comes before an async load finishes keeps the loaded
 * assembly from being shown.
 */
using UnityEngine;

public class UIAssemblyDummy : MonoBehaviour
{
    [SerializeField]
    [ObjectType(typeof(UIAssembly), false)]
    ObjectLightRef _source;
    [SerializeField]
    bool _asyncMode;

    UIAssembly _ui;
    bool _shown;

    public void Show()
    {
        _shown = true;
        if (_asyncMode)
        {
            var action = UIAssemblyCache.LoadAsync(_source.assetPath);
            action.OnCompleted(() =>
            {
                _ui = action.value as UIAssembly;
                if (_shown)
                {
                    InternalShow();
                }
            });
        }
        else
        {
            _ui = UIAssemblyCache.Load(_source.assetPath);
            InternalShow();
        }
    }
    void InternalShow()
    {
        _ui.transform.SetParent(transform, false);
        _ui.transform.localPosition = Vector3.zero;
        _ui.Show();
    }
    public void Hide()
    {
        _shown = false;
        if (_ui != null)
        {
            _ui.Hide();
        }
    }
}
