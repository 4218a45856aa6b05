/*
 * Shows and hides a UI object in stages and raises configurable events along the way. Show and
 * Hide only record the target state and a delay, then mark the assembly dirty. Once per frame
 * UIAssemblyCache calls UpdateIfDirty, which starts a show or hide coroutine only if the target
 * differs from the current state. Showing runs an optional pre-show hook that may hold or cancel,
 * activates the object, waits out the delay and any Wait/Pulse hold, then fires the end events.
 * Hiding fires its begin events, waits the same way and deactivates the object at the end. Both
 * directions share one delay value and one Wait flag.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Events;
using System.Collections.Generic;

public class UIAssembly : MonoBehaviour
{
    /// <summary>
    /// One serialized event slot; evt is created on first access, so an entry deserialized without
    /// an event still returns a usable one.
    /// </summary>
    [Serializable]
    public class UIEventEntry
    {
        [SerializeField]
        UIEventType _eventType;
        [SerializeField]
        UnityEvent _evt;

        public UIEventEntry() { }
        public UIEventEntry(UIEventType type)
        {
            this._eventType = type;
        }
        public UIEventType eventType { get { return _eventType; } }
        public UnityEvent evt { get { if (_evt == null) _evt = new UnityEvent(); return _evt; } }
    }

    [Serializable]
    public class UIEvents
    {
        [SerializeField]
        List<UIEventEntry> _eventList = new List<UIEventEntry>();

        public void Clear()
        {
            _eventList.Clear();
        }
        public int eventCount { get { return _eventList.Count; } }
        public bool Contains(UIEventType type)
        {
            return GetEntry(type) != null;
        }
        /// <summary>
        /// Linear search that returns the first entry of the given type, or null when there is
        /// none; EnsureEntry adds at most one entry per type, so duplicates can only come from
        /// serialized data.
        /// </summary>
        public UIEventEntry GetEntry(UIEventType type)
        {
            for (int i = 0; i < _eventList.Count; i++)
            {
                if (_eventList[i].eventType != type)
                {
                    continue;
                }
                return _eventList[i];
            }
            return null;
        }
        /// <summary>
        /// Get entry by type,if not exist,create a new one.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public UIEventEntry EnsureEntry(UIEventType type)
        {
            var entry = GetEntry(type);
            if (entry == null)
            {
                entry = new UIEventEntry(type);
                _eventList.Add(entry);
            }
            return entry;
        }
        /// <summary>
        /// A type with no entry is skipped without creating one, so firing an event nobody
        /// subscribed to adds nothing to the list.
        /// </summary>
        public void InvokeEvent(UIEventType type)
        {
            var entry = GetEntry(type);
            if (entry == null) return;
            entry.evt.Invoke();
        }
    }

    public enum UIEventType
    {
        /// <summary>
        /// 显示开始时
        /// </summary>
        OnShowBegin,
        /// <summary>
        /// 显示结束时
        /// </summary>
        OnShowEnd,
        /// <summary>
        /// 隐藏开始时
        /// </summary>
        OnHideBegin,
        /// <summary>
        /// 隐藏结束时
        /// </summary>
        OnHideEnd,
        /// <summary>
        /// 当可见化时
        /// </summary>
        OnEnable,
        /// <summary>
        /// 当不可见时
        /// </summary>
        OnDisable,
        /// <summary>
        /// 当UI被pop时
        /// </summary>
        OnPopup,//when ui was poped
    }

    /// <summary>
    /// Called with a fresh operation at the start of each show; a handler may call Wait on it to
    /// hold the show until Pulse, or Cancel to stop the show before the object is activated.
    /// </summary>
    public Action<UIActionOp> onPreShow;


    [Obsolete]
    public UnityEvent onShow;
    [Obsolete]
    public UnityEvent onHide;

    /// <summary>
    /// Each accessor creates its entry on first use, so subscribing through them works even when no
    /// entry was serialized.
    /// </summary>
    public UnityEvent onDisable { get { return EnsureUIEvent(UIEventType.OnDisable); } }
    public UnityEvent onShowBegin { get { return EnsureUIEvent(UIEventType.OnShowBegin); } }
    public UnityEvent onShowEnd { get { return EnsureUIEvent(UIEventType.OnShowEnd); } }
    public UnityEvent onHideBegin { get { return EnsureUIEvent(UIEventType.OnHideBegin); } }
    public UnityEvent onHideEnd { get { return EnsureUIEvent(UIEventType.OnHideEnd); } }

    [SerializeField]
    UIEvents _uiEvents;

    public void FireEvent(UIEventType evt)
    {
        _uiEvents.InvokeEvent(evt);
    }

    protected virtual void OnDisable()
    {
        _uiEvents.InvokeEvent(UIEventType.OnDisable);
    }
    protected virtual void OnEnable()
    {
        _uiEvents.InvokeEvent(UIEventType.OnEnable);
    }

    /// <summary>
    /// An assembly that has not been shown before its first frame is deactivated; one whose Show
    /// was already called stays active.
    /// </summary>
    void Start()
    {
        if (!_targetShown)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Searches ancestors only, starting at the parent, and returns the nearest UIScene or null.
    /// </summary>
    public UIScene attachedScene
    {
        get
        {
            var parent = transform.parent;
            while (parent != null)
            {
                var scene = parent.GetComponent<UIScene>();
                if (scene != null)
                {
                    return scene;
                }
                parent = parent.parent;
            }
            return null;
        }
    }

    /// <summary>
    /// GetComponentInParent on the parent also checks the parent itself, so the result is the
    /// nearest enclosing assembly other than this one.
    /// </summary>
    public UIAssembly attachedUIAssembly
    {
        get { return transform.parent == null ? null : transform.parent.GetComponentInParent<UIAssembly>(); }
    }

    bool _isShown = false;
    bool _targetShown = false;

    public void InvertVisible()
    {
        if (isActive)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// Like InvertVisible, this decides by the pending target state; the delay for the chosen
    /// direction overwrites the shared delay.
    /// </summary>
    public void InvertVisibleDelay(float showDelay, float hideDelay)
    {
        if (_targetShown)
        {
            HideDelay(hideDelay);
        }
        else
        {
            Show(showDelay);
        }
    }


    public void Show()
    {
        Show(0);
    }

    Coroutine _showCoroutine;
    float _delay = 0;

    /// <summary>
    /// Only records intent: the option decides sibling order later in ShowNow, and the real work
    /// waits for the cache's LateUpdate. Example: from a hidden state, Show followed by Hide in the
    /// same frame leaves target and current both false, so nothing runs.
    /// </summary>
    public void Show(float delay, UIShowOpition opition)
    {
        _showOpition = opition;
        _targetShown = true;
        WaitForSeconds(delay);
        UIAssemblyCache.MarkDirty(this);
    }
    public void Show(float delay)
    {
        Show(delay, UIShowOpition.Top);
    }

    Coroutine _hidingCoroutine;

    public virtual void Hide()
    {
        HideDelay(0);
    }

    /// <summary>
    /// Overwrites the same delay Show uses, so the last call before the frame's update sets the
    /// delay for whichever transition runs.
    /// </summary>
    public virtual void HideDelay(float delay)
    {
        _targetShown = false;
        WaitForSeconds(delay);
        UIAssemblyCache.MarkDirty(this);
    }

    /// <summary>
    /// The show coroutine runs on the cache instance and the hide coroutine runs on this object, so
    /// each one is stopped on the component that started it.
    /// </summary>
    void StopAll()
    {
        if (_showCoroutine != null)
        {
            UIAssemblyCache.Instance.StopCoroutine(_showCoroutine);
            _showCoroutine = null;
        }
        if (_hidingCoroutine != null)
        {
            StopCoroutine(_hidingCoroutine);
            _hidingCoroutine = null;
        }
    }

    /// <summary>
    /// Hidden assemblies are inactive, and Unity cannot start a coroutine on an inactive object, so
    /// the show coroutine runs on the persistent cache instance. With the Top option the object
    /// becomes the last sibling, which draws it above its siblings in a UI hierarchy.
    /// </summary>
    private void ShowNow()
    {
        StopAll();
        if (_showOpition == UIShowOpition.Top)
        {
            transform.SetAsLastSibling();
        }
        _showCoroutine = UIAssemblyCache.Instance.StartCoroutine(_BeginShow());
    }

    private IEnumerator _BeginShow()
    {
        // A new operation is created on each show, so a hold or cancel from an earlier show cannot
        // carry over.
        var op = new UIActionOp();
        if (onPreShow != null)
        {
            onPreShow(op);
        }
        // Waits only if a pre-show handler called Wait; a Cancel releases the wait, and the check
        // below then stops before activation.
        if (op.keepWaiting)
        {
            yield return op;
        }
        if (op.isCanceled)
        {
            yield break;
        }
        gameObject.SetActive(true);
        _uiEvents.InvokeEvent(UIEventType.OnShowBegin);
        if (_delay > 0)
        {
            yield return new WaitForSeconds(_delay);
        }
        while (_waitForever)
        {
            yield return null;
        }
        // The coroutine runs on the cache instance and can outlive this object; Unity's overloaded
        // null comparison detects that the object was destroyed during the wait.
        if (this == null)
        {
            yield break;
        }
        InternalShow();
    }

    /// <summary>
    /// Fires the obsolete onShow first, then the OnShowEnd entry.
    /// </summary>
    private void InternalShow()
    {
        _isShown = true;
        if (onShow != null)
        {
            onShow.Invoke();
        }
        _uiEvents.InvokeEvent(UIEventType.OnShowEnd);
    }

    public UnityEvent EnsureUIEvent(UIEventType type)
    {
        return _uiEvents.EnsureEntry(type).evt;
    }

    /// <summary>
    /// The object is deactivated before OnHideEnd listeners run, so they see it inactive.
    /// </summary>
    void OnHideEnd()
    {
        _isShown = false;
        gameObject.SetActive(false);
        _uiEvents.InvokeEvent(UIEventType.OnHideEnd);
    }

    private void OnHideBegin()
    {
        if (onHide != null)
        {
            onHide.Invoke();
        }
        _uiEvents.InvokeEvent(UIEventType.OnHideBegin);
    }

    /// <summary>
    /// Hiding starts from an active object, so unlike showing, its coroutine can run on this
    /// object.
    /// </summary>
    private void HideNow()
    {
        StopAll();
        _hidingCoroutine = StartCoroutine(_HideNow());
    }
    /// <summary>
    /// The delay is stored, not awaited: the coroutines read it when they reach their delay step,
    /// so a call made during a running transition changes any wait that is still ahead.
    /// </summary>
    public void WaitForSeconds(float delay)
    {
        _delay = delay;
    }

    /// <summary>
    /// Holds a running show or hide after its delay until Pulse; the flag is shared, so it holds
    /// whichever transition reaches that point.
    /// </summary>
    public void Wait()
    {
        _waitForever = true;
    }

    public void Pulse()
    {
        _waitForever = false;
    }

    /// <summary>
    /// Begin events fire at once, before the delay; the object stays active through the delay and
    /// the hold and is deactivated only in OnHideEnd.
    /// </summary>
    private IEnumerator _HideNow()
    {
        OnHideBegin();
        if (_delay > 0)
        {
            yield return new WaitForSeconds(_delay);
        }
        while (_waitForever)
        {
            yield return null;
        }
        OnHideEnd();
    }

    bool _waitForever = false;

    public bool isActive { get { return _targetShown; } }

    /// <summary>
    /// Called by the cache for each marked assembly. _isShown is set here at once, before the
    /// coroutine finishes, so a second call during a transition does not start it again;
    /// InternalShow and OnHideEnd set it again at their ends.
    /// </summary>
    internal void UpdateIfDirty()
    {
        if (_isShown != _targetShown)
        {
            if (_targetShown)
            {
                ShowNow();
            }
            else
            {
                HideNow();
            }
            _isShown = _targetShown;
        }
    }

    /// <summary>
    /// Drops all listeners and the pre-show hook, so nothing more is invoked through them after
    /// destruction.
    /// </summary>
    void OnDestroy()
    {
        onShow.RemoveAllListeners();
        onPreShow = null;
        onHide.RemoveAllListeners();
        _uiEvents.Clear();
    }

    UIShowOpition _showOpition = UIShowOpition.Top;
}
