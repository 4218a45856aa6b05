/*
 * An assembly that can destroy itself according to its unload strategy. After each hide ends it
 * asks its scene where its name last appears, and if the scene reports a negative group index it
 * fires OnPopup. WhenPop pages are destroyed on OnPopup, and WhenHide pages are destroyed after
 * every hide.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIPage : UIAssembly
{
    public enum UnloadStrategy
    {
        /// <summary>
        /// 从不卸载
        /// </summary>
        Never,
        /// <summary>
        /// 当Pop卸载
        /// </summary>
        WhenPop,
        /// <summary>
        /// 当Hide卸载
        /// </summary>
        WhenHide
    }

    public bool pushable = true;

    [SerializeField]
    UnloadStrategy _unloadStrategy = UnloadStrategy.Never;

    public UnloadStrategy unloadStrategy { get { return _unloadStrategy; } }

    /// <summary>
    /// Listeners are added through EnsureUIEvent, so the entries exist even when none were
    /// serialized.
    /// </summary>
    void Awake()
    {
        EnsureUIEvent(UIEventType.OnPopup).AddListener(OnPopup);
        EnsureUIEvent(UIEventType.OnHideEnd).AddListener(OnHideEnd);
    }

    private void OnDestroy()
    {
        EnsureUIEvent(UIEventType.OnPopup).RemoveListener(OnPopup);
        EnsureUIEvent(UIEventType.OnHideEnd).RemoveListener(OnHideEnd);
    }

    void OnPopup()
    {
        if (unloadStrategy == UnloadStrategy.WhenPop)
        {
            GameObject.Destroy(gameObject);
        }
    }

    void OnHideEnd()
    {
        int groupIndex, pageIndex;
        var scene = attachedScene;
        if (scene != null)
        {
            scene.LastIndexOfPage(name, out groupIndex, out pageIndex);
            if (groupIndex < 0)
            {
                FireEvent(UIEventType.OnPopup);
            }
        }
        if (unloadStrategy == UnloadStrategy.WhenHide)
        {
            GameObject.Destroy(gameObject);
        }
    }

    private UIScene _belongScene;

    /// <summary>
    /// Cached after the first lookup; GetComponentInParent also checks this object itself, unlike
    /// attachedScene, which starts at the parent.
    /// </summary>
    public UIScene uiScene
    {
        get
        {
            if (_belongScene == null)
            {
                _belongScene = GetComponentInParent<UIScene>();
            }
            return _belongScene;
        }
    }
}
