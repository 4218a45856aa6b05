using UnityEngine;

public class UIAssemblyDummy : MonoBehaviour
{
    [SerializeField]
    [ObjectType(typeof(UIAssembly), false)]
    ObjectLightRef _source;
    [SerializeField]
    bool _asyncMode;

    UIAssembly _ui;

    public void Show()
    {
        if (_asyncMode)
        {
            var action = UIAssemblyCache.LoadAsync(_source.assetPath);
            action.OnCompleted(() =>
            {
                var ui = action.value as UIAssembly;
                _ui = ui;
                InternalShow();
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
        if (_ui != null)
        {
            _ui.Hide();
        }
    }
}
