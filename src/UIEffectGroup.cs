/*
 * Holds grey and glow flags that UIEffect components on this object and its descendants use in
 * place of their own while this group is enabled. Changing a flag, or enabling or disabling the
 * group, calls SetDirty on those effects. They then look up their group again and rebuild their
 * material and mesh.
 */
using UnityEngine;

[ExecuteInEditMode]
[DisallowMultipleComponent]
public class UIEffectGroup : MonoBehaviour
{
    [SerializeField]
    private bool _enableGrey;

    [SerializeField]
    private bool _enableGlow;


    public bool enableGrey
    {
        get { return _enableGrey; }
        set
        {
            if (_enableGrey == value)
            {
                return;
            }
            _enableGrey = value;
            SetAllEffectDirty();
        }
    }

    public bool enableGlow
    {
        get { return _enableGlow; }
        set
        {
            if (_enableGlow == value)
            {
                return;
            }
            _enableGlow = value;
            SetAllEffectDirty();
        }
    }

    /// <summary>
    /// Set dirty flag on all effect elements.
    /// </summary>
    void SetAllEffectDirty()
    {
        var uiEffects = GetComponents<UIEffect>();
        for (int i = 0; i < uiEffects.Length; ++i)
        {
            uiEffects[i].SetDirty();
        }
        // GetComponentsInChildren also returns this object's own effects, so those receive
        // SetDirty a second time.
        uiEffects = GetComponentsInChildren<UIEffect>();
        for (int i = 0; i < uiEffects.Length; ++i)
        {
            uiEffects[i].SetDirty();
        }
    }

    void OnEnable()
    {
        SetAllEffectDirty();
    }

    void OnDisable()
    {
        SetAllEffectDirty();
    }
}
