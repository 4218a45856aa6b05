/*
 * Runs the UI of one scene. On Awake it registers with UISceneManager, activates every descendant
 * once to warm it, and indexes each direct child that has a UIAssembly by name. Navigation is a
 * stack of UIPageGroup objects, each keeping its own pages: ToPage acts on the top group or
 * creates the first one, ToPageGroup pushes a new group and hides the old one, and Back drops a
 * group once it is empty. The page stack can be copied into a State and kept in a static cache
 * under the GameObject's name. It is saved on destroy when saveStateWhenDestroy is set, and Start
 * consumes it before falling back to defaultUIPage. Pages missing under the transform are loaded
 * through UIAssemblyCache from paths listed in the serialized DynamicUIPageCollection array.
 */
using System;
using CynoVik;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(UISceneEventDispatcher))]
public partial class UIScene : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every UIScene and outlives the scene objects. Keys are whatever
    /// name a caller passes; SaveSceneState and RecoverPageStack use the GameObject's name.
    /// </summary>
    private static Dictionary<string, State> _sceneStateCache = new Dictionary<string, State>();

    /// <summary>
    /// Keeps only the latest state per name, overwriting any earlier entry.
    /// </summary>
    public static void ReplaceStateSave(string sceneName, State state)
    {
        if (_sceneStateCache.ContainsKey(sceneName))
        {
            _sceneStateCache[sceneName] = state;
        }
        else
        {
            _sceneStateCache.Add(sceneName, state);
        }
    }

    public static bool HasStateSave(string sceneName)
    {
        return _sceneStateCache.ContainsKey(sceneName);
    }

    /// <summary>
    /// Reads and deletes in one call, so a saved state is consumed once. RecoverPageStack relies on
    /// this. Gives null when nothing is saved under the name.
    /// </summary>
    public static State RemoveStateSave(string sceneName)
    {
        if (!HasStateSave(sceneName)) return null;
        var state = _sceneStateCache[sceneName];
        _sceneStateCache.Remove(sceneName);
        return state;
    }

    public static void ClearStateSave()
    {
        _sceneStateCache.Clear();
    }

    /// <summary>
    /// Like RemoveStateSave but leaves the entry in the cache; null when absent.
    /// </summary>
    public static State GetStateSave(string sceneName)
    {
        return !HasStateSave(sceneName) ? null : _sceneStateCache[sceneName];
    }

    /// <summary>
    /// Raised through _sceneEvent by ToPageAsync: Begin before the request starts, End when its
    /// action completes.
    /// </summary>
    public enum EventType
    {
        BeginToPageAsync = 0,
        EndToPageAsync = 1,
    }

    [Serializable]
    public class SceneEvent : EnumableUnityEvents<EventType>
    {
    }
}

//场景
public partial class UIScene
{
    /// <summary>
    /// Wraps the serialized _debugLogOn, which defaults to true. ToPageGroup and ToPageGroupAsync
    /// copy it into a new group's debugOn when the group is created, so groups that already exist
    /// keep their old setting.
    /// </summary>
    public bool debugLogOn
    {
        get { return _debugLogOn; }
        set { _debugLogOn = value; }
    }

    /// <summary>
    /// Registration comes first, then Warm and then BuildPages. Warm briefly activates every
    /// inactive descendant so its components initialise before the scene is used; BuildPages then
    /// indexes only the direct children.
    /// </summary>
    private void Awake()
    {
        UISceneManager.RegisterScene(this);
        Warm(gameObject);
        BuildPages();
    }

    private void Start()
    {
        // The keys are copied to an array first because a handler may call AddUI, which adds to
        // _uiassemblys and would otherwise change the dictionary while it is being enumerated.
        var uikeys = _uiassemblys.Keys.ToArray();
        //通知所有已经添加到界面的ui被附加时的事件
        foreach (var uikey in uikeys)
        {
            if (onUIAttached != null)
            {
                onUIAttached(uikey, _uiassemblys[uikey]);
            }
        }
        
        // A state saved under this name takes priority and is removed from the cache.
        // defaultUIPage opens only when nothing was recovered and no group exists yet; on an empty
        // stack ToPage creates the first group.
        if (RecoverPageStack())
        {
            
        }
        else if (_pageGroupStack.Count == 0)
        {
            ToPage(defaultUIPage);
        }

        // Fires after the attach notifications and after the initial page stack is in place.
        if (onStart != null)
        {
            onStart();
        }
    }

    /// <summary>
    /// Only the instance callbacks are cleared; the static onUIAttached stays set. The state is
    /// copied after unregistering, while _pageGroupStack is still intact, so the next UIScene with
    /// the same GameObject name restores it in its Start.
    /// </summary>
    private void OnDestroy()
    {
        UISceneManager.UnregisterScene(this);
        onStart = null;
        onPageTransition = null;

        //如果是担心组被销毁了，保存下来
        if (saveStateWhenDestroy)
        {
            SaveSceneState();
        }
    }

    /// <summary>
    /// _pageGroupStack.ToList() lists the top group first, so the loop runs backwards to make State
    /// group 0 the bottom group. For example, with G0 at the bottom and G1 on top, ToList gives
    /// [G1, G0]; i=1 pushes G0 as group 0, then i=0 pushes G1 as group 1. Each group's cloned pages
    /// keep their order.
    /// </summary>
    public State CopyState()
    {
        var state = new State();
        //列表在栈里存储结构错误，需要单独clone
        var groups = _pageGroupStack.ToList();
        for (var i = groups.Count - 1; i >= 0; i--)
        {
            var group = groups[i];
            state.PushGroup();
            var stacks = group.ClonePageStack();
            //因为是有序数组
            for (var j = 0; j < stacks.Count; j++)
            {
                state.Push(stacks[j]);
            }
        }
        return state;
    }


    /// <summary>
    /// Hides only the current top group, then rebuilds the stack from group 0 upward, so the last
    /// State group ends on top, matching the order CopyState writes. Each new UIPageGroup gets its
    /// bottom-based index i. A State with no groups leaves the stack empty and shows nothing.
    /// </summary>
    public void RestoreToState(State state)
    {
        if (currentPageGroup != null)
        {
            currentPageGroup.Hide();
        }
        _pageGroupStack.Clear();
        for (int i = 0; i < state.groupCount; i++)
        {
            var group = new UIPageGroup(this, i, state.GetGroup(i));
            _pageGroupStack.Push(group);
        }
        if (currentPageGroup != null)
        {
            currentPageGroup.Show();
        }
    }

    
    /// <summary>
    /// Keyed by GameObject name, so two scenes with the same name share one slot.
    /// </summary>
    private void SaveSceneState()
    {
        ReplaceStateSave(this.name, CopyState());
    }

    /// <summary>
    /// False when nothing was saved for this name; otherwise the save is consumed and applied.
    /// </summary>
    private bool RecoverPageStack()
    {
        var state = RemoveStateSave(this.name);
        if (state == null) return false;
        RestoreToState(state);
        return true;
    }

    /// <summary>
    /// Runs every time the component is enabled, so re-enabling a scene makes it UISceneManager's
    /// active scene again.
    /// </summary>
    private void OnEnable()
    {
        UISceneManager.SetActiveScene(name);
    }
    /// <summary>
    /// Clears first so repeated calls rebuild the index. Only direct children are scanned, and
    /// Dictionary.Add throws ArgumentException if two children with a UIAssembly share a name.
    /// </summary>
    private void BuildPages()
    {
        _uiassemblys.Clear();
        //将ui组件存到hashmap中
        for (int i = 0; i < transform.childCount; i++)
        {
            var comp = transform.GetChild(i).GetComponent<UIAssembly>();
            if (comp != null)
            {
                _uiassemblys.Add(comp.name,comp);
            }
        }
    }

    /// <summary>
    /// 预热界面
    /// </summary>
    /// <param name="go"></param>
    private void Warm(GameObject go)
    {
        // Depth-first. Each object that was inactive is switched on, its children are warmed, then
        // it is switched off again, so every activeSelf ends as it began. For example, an inactive
        // A with an active child B: A is activated, B is left alone, then A is deactivated.
        bool isActive = go.activeSelf;
        if (!isActive)
        {
            go.SetActive(true);
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            Warm(child);
        }
        if (!isActive)
        {
            go.SetActive(false);
        }
    }
}


//页面组
public partial class UIScene
{
    //先弄一个栈 后退用的。
    private Stack<UIPageGroup> _pageGroupStack = new Stack<UIPageGroup>();


    /// <summary>
    /// The top of the stack, or null when no group exists.
    /// </summary>
    private UIPageGroup currentPageGroup
    {
        get { return _pageGroupStack.Count == 0 ? null : _pageGroupStack.Peek(); }
    }

    /// <summary>
    /// 获取页面名称，index大于等于0，从前往后查，小于0从后往前找
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetPageName(int index)
    {
        // Stack.ElementAt enumerates from the top, so i = Count-1 is the bottom group. A
        // non-negative index counts pages from the bottom group's first page, and a negative one
        // counts back from the top group's last page. With a bottom group [a, b] and a top group
        // [c]: 0→a, 2→c, -1→c, -2→b. An index out of range gives null.
        if (index >= 0)
        {
            for (int i = _pageGroupStack.Count - 1; i >= 0; i--)
            {
                var group = _pageGroupStack.ElementAt(i);
                for (int j = 0; j < group.Count; j++)
                {
                    if (index == 0)
                    {
                        return group.GetPageName(j);
                    }

                    index--;
                }
            }
        }
        else
        {
            for (int i = 0; i < _pageGroupStack.Count; i++)
            {
                var group = _pageGroupStack.ElementAt(i);
                for (int j = group.Count - 1; j >= 0; j--)
                {
                    index++;
                    if (index == 0)
                    {
                        return group.GetPageName(j);
                    }
                    
                }
            }
        }
        return null;
    }

    public void LastIndexOfPage(string pageName, out int groupIndex, out int pageIndex)
    {
        // Searches the bottom group first and stops at the first group containing the page.
        // groupIndex is the enumeration position, where 0 is the top group, unlike the
        // bottom-based index given to new UIPageGroup. Both outputs are -1 when the page is found
        // nowhere.
        for (int i = _pageGroupStack.Count - 1; i >= 0; i--)
        {
            groupIndex = i;
            var group = _pageGroupStack.ElementAt(groupIndex);
            pageIndex = group.LastIndexOfPage(pageName);
            if (pageIndex >= 0)
            {
                return;
            }
        }

        groupIndex = -1;
        pageIndex = -1;
    }

    public void ToPageGroup(string pageName)
    {
        // The new group's index is the stack depth before the push. It is pushed before its first
        // page opens, so it is already current during that transition. Its first page is always
        // Additive.
        var from = currentPageGroup;
        if (from != null)
        {
            from.Hide();
        }
        var to = new UIPageGroup(this, _pageGroupStack.Count);
        to.debugOn = debugLogOn;
        if (debugLogOn)
        {
            Debug.LogFormat("[UIScene] {0} ==> {1}",
                    from == null ? "Empty" : from.ToString(), to.ToString());
        }
        _pageGroupStack.Push(to);
        to.ToPage(pageName,PageMode.Additive);
    }

    /// <summary>
    /// Unlike ToPageGroup, the new group is pushed and the old one hidden only when the page load
    /// completes. Until then currentPageGroup is still the old group, and it stays visible.
    /// </summary>
    public AsyncAction ToPageGroupAsync(string pageName)
    {
        var from = currentPageGroup;
        var to = new UIPageGroup(this, _pageGroupStack.Count);
        to.debugOn = debugLogOn;
        if (debugLogOn)
        {
            Debug.LogFormat("[UIScene] {0} ==> {1}",
                    from == null ? "Empty" : from.ToString(), to.ToString());
        }
        var action = to.ToPageAsync(pageName,PageMode.Additive);
        action.OnCompleted(() =>
        {
            _pageGroupStack.Push(to);
            if (from != null)
            {
                from.Hide();
            }
        });
        return action;

    }

    //前往某一页
    public void ToPage(string pageID)
    {
        ToPage(pageID, PageMode.Single);
    }

    //在当前页面之上加载新页面
    public void ToPageAdditive(string pageID)
    {
        ToPage(pageID, PageMode.Additive);
    }

    /// <summary>
    /// Each group is asked to drop the page. No group is popped here, even one that ends up with no
    /// pages.
    /// </summary>
    public void RemovePage(string pageName)
    {
        for (int i = 0; i < _pageGroupStack.Count; i++)
        {
            _pageGroupStack.ElementAt(i).RemovePage(pageName);
        }
    }
}

//界面
public partial class UIScene
{
    //界面URL和界面映射的Hashmap
    private Dictionary<string, UIAssembly> _uiassemblys = new Dictionary<string, UIAssembly>();
    [SerializeField] //所以要在编辑器也写上要使用的动态界面加载组类，用动态加载将对应的资源加载出来
    private DynamicUIPageCollection[] _dynamicLoadPages = new DynamicUIPageCollection[0];

    /// <summary>
    /// Opened by Start only when there is no saved state and no group yet.
    /// </summary>
    public string defaultUIPage = string.Empty;


    //查找动态加载界面的资源路径
    private string FindAssetPath(string name)
    {
        // Collections are checked in array order and the first non-empty path wins. Null entries
        // are logged and skipped. An empty string means not found, which callers test with
        // IsNullOrEmpty.
        if (_dynamicLoadPages == null)
        {
            throw new Exception("Dynamic Pages is null???");
        }
        foreach (var collection in _dynamicLoadPages)
        {
            if (collection == null)
            {
                Debug.LogError("collection is null! Scene = "+UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                continue;
            }
            string path = collection.FindAssetPath(name);
            if (string.IsNullOrEmpty(path))
            {
                continue;
            }
            return path;
        }
        return string.Empty;
    }

    private bool ContainsPage(string pageURL)
    {
        // Transform.Find treats '/' as a path separator, so a page URL can name a nested child
        // under this scene.
        return transform.Find(pageURL) != null;
    }

    public UIPage GetPage(string pageURL)
    {
        // Null when no object exists at the path or the object has no UIPage component.
        var go = transform.Find(pageURL);
        if (go == null)return null;
        return go.GetComponent<UIPage>();
    }

    public UIPage EnsurePage(string pageURL)
    {
        // An existing page is returned as is. Otherwise the page is loaded synchronously. It
        // throws when no collection lists the URL, or when the loaded object is null or not a
        // UIPage, since the as-cast yields null.
        var page = GetPage(pageURL);
        if (page == null)
        {
            string path = FindAssetPath(pageURL);
            if (string.IsNullOrEmpty(path))
            {
                throw new Exception("Can not find dynamic Page named:" + pageURL + ",do you have registered in the scene:" + SceneJumpManager.current+"?");
            }
            page = UIAssemblyCache.Load(path) as UIPage;
            if (page == null)
            {
                throw new Exception("Load page failed: " + pageURL);
            }
        }
        return page;
    }

    internal AsyncAction LoadPageAsync(string pageURL)
    {
        // An existing page completes the action before it is returned. A URL with no path throws
        // straight to the caller. A failed async load throws inside the completion callback, and
        // this method then never calls action.Complete.
        var page = GetPage(pageURL);
        var action = new AsyncAction();
        if (page == null)
        {
            string path = FindAssetPath(pageURL);
            if (string.IsNullOrEmpty(path))
            {
                throw new Exception("Can not find dynamic Page named:" + pageURL + ",do you have registered in the scene:" + SceneJumpManager.current+"?");
            }
            var loadAction = UIAssemblyCache.LoadAsync(path);
            loadAction.OnCompleted(() =>
            {
                if (loadAction.value == null)
                {
                    throw new Exception("Load Page failed:"+pageURL);
                }
                else
                {
                    action.Complete(loadAction.value);
                }
            });
        }
        else
        {
            action.Complete(page);
        }
        return action;
    }
    //界面添加方式
    public enum PageMode
    {
        Single,//当前界面作为唯一界面
        Additive,//当前界面作为附加界面
        Replace,//当前界面替换上一个界面
    }


}

//事件
public partial class UIScene
{
    /// <summary>
    /// Serialized, so listeners for each EventType can be wired in the inspector.
    /// </summary>
    [SerializeField]
    private SceneEvent _sceneEvent = new SceneEvent();
}

//Page操作
public partial class UIScene
{
    /// <summary>
    /// 当前UI
    /// </summary>
    public UIPage currentPage
    {
        // Looked up by path under this transform on every read. Null when there is no group, no
        // current URL, or no object at that path.
        get
        {
            if (currentPageID == null)
            {
                return null;
            }
            return GetPage(currentPageID);
        }
    }

    /// <summary>
    /// 当前界面名
    /// </summary>
    public string currentPageID
    {
        get
        {
            if (currentPageGroup == null)
            {
                return null;
            }
            return currentPageGroup.currentPageURL;
        }
    }

    /// <summary>
    /// 回退
    /// </summary>
    public void Back()
    {
        // Does nothing when there is no group. When the step empties the top group, that group is
        // popped and the group beneath, which ToPageGroup had hidden, is shown again.
        var pg = currentPageGroup;
        if (pg == null)return;
        var back = pg.Back();
        if (pg.isEmpty)
        {
            _pageGroupStack.Pop();
            if (currentPageGroup != null)
            {
                currentPageGroup.Show();
            }
            if (debugLogOn)
            {
                Debug.LogFormat("{0} ==> {1}",
                        pg.ToString(),
                        currentPageGroup == null ? "Null" : currentPageGroup.ToString());
            }
        }
    }

    public bool BackUntil(string pageName)
    {
        // Returns true at once if the page is already current. Otherwise each top group that
        // cannot back up to the page is discarded whole. For example, with a bottom group [a, b]
        // and a top group [c], BackUntil("a") pops the top group, then the bottom group backs to
        // a. The result is false once the stack, or the top group, is empty.
        if (currentPageID == pageName)
        {
            return true;
        }
        while(currentPageGroup != null && !currentPageGroup.isEmpty)
        {
            if (currentPageGroup.BackUntil(pageName))
            {
                return true;
            }
            else
            {
                //在当前栈无法找到，弃掉栈
                _pageGroupStack.Pop();
            }
        }
        return false;
    }

    /// <summary>
    /// 前往某页面
    /// </summary>
    /// <param name="pageURL"></param>
    /// <param name="mode"></param>
    public void ToPage(string pageURL, PageMode mode)
    {
        // The mode reaches the current group. With no group, a new one is created and the mode is
        // ignored.
        if (currentPageGroup != null)
        {
            currentPageGroup.ToPage(pageURL, mode);
        }
        else
        {
            ToPageGroup(pageURL);
        }
    }

    private void OnToPageAsyncComplete()
    {
        _sceneEvent.InvokeEvent(EventType.EndToPageAsync);
    }

    /// <summary>
    /// Begin is raised synchronously before any work starts, and End is raised from the action's
    /// completion. When no group exists, the mode is ignored, as in ToPage.
    /// </summary>
    public AsyncAction ToPageAsync(string pageURL, PageMode mode)
    {
        _sceneEvent.InvokeEvent(EventType.BeginToPageAsync);
        AsyncAction action = null;
        if (currentPageGroup != null)
        {
            action = currentPageGroup.ToPageAsync(pageURL,mode);
        }
        else
        {
            action = ToPageGroupAsync(pageURL);
        }
        action.OnCompleted(OnToPageAsyncComplete);
        return action;
    }


}

//导航
public partial class UIScene
{
    public void AddUI(UIAssembly ui)
    {
        // worldPositionStays is false, so the UI keeps its local position, rotation and scale
        // under the scene. Registration and onUIAttached happen only when no live UI of that name
        // is indexed yet; a second UI with the same name is reparented but not indexed.
        ui.transform.SetParent(transform,false);
        if (!ContainsUI(ui.name))
        {
            _uiassemblys.Add(ui.name, ui);
            if (onUIAttached != null)
            {
                onUIAttached(ui.name, ui);
            }
        }
    }

    #region 页面API

    /// <summary>
    /// Static, so it fires for every scene. It receives children indexed at Start and later AddUI
    /// calls, and OnDestroy does not clear it.
    /// </summary>
    public static Action<string, UIAssembly> onUIAttached;

    public Action onStart;

    public Action<string, string> onPageTransition;

    public bool saveStateWhenDestroy;
    [SerializeField]
    private bool _debugLogOn = true;

    #endregion

    #region UI API


    public bool ContainsUI(string name)
    {
        // Also prunes stale entries. Unity's == treats a destroyed object as null, so its key is
        // removed and false is returned, which lets AddUI register a replacement.
        if (!_uiassemblys.ContainsKey(name))
        {
            return false;
        }
        if (_uiassemblys[name] == null)
        {
            _uiassemblys.Remove(name);
            return false;
        }
        return true;
    }

    //根据名称获取已添加的UI组件
    public UIAssembly FindUIByName(string name)
    {
        // Logs an error naming UISceneManager.current and returns null when the name is not
        // indexed.
        if (ContainsUI(name))
        {
            return _uiassemblys[name];
        }
        Debug.LogError("find ui failed by name :" + name + ",current scene is " + UISceneManager.current.name);
        return null;
    }

    //显示界面组件，如果有动态加载的界面会根据传入的URL动态加载资源并显示
    public void ShowUIAssembly(string name)
    {
        // The return value of Load is discarded. The following lookup succeeds only if loading put
        // the UI into _uiassemblys; otherwise an error is logged and nothing is shown.
        if (!ContainsUI(name))
        {
            string path = FindAssetPath(name);
            UIAssemblyCache.Load(path);
        }
        var uiAssembly = FindUIByName(name);
        if (uiAssembly == null)
        {
            Debug.LogError("can not find ui assembly :" + name);
            return;
        }
        uiAssembly.Show();
    }

    //隐藏场景内的一个界面组件
    public void HideUIAssembly(string name)
    {
        // Only indexed UIs can be hidden; nothing is loaded here.
        var ui = FindUIByName(name);
        if (ui == null)
        {
            Debug.LogError("can not find ui assembly :" + name);
            return;
        }
        ui.Hide();
    }

    #endregion




    /// <summary>
    /// 场景的页面栈状态，用于保存和恢复页面组
    /// </summary>
    public class State
    {
        /// <summary>
        /// One list per group: index 0 is the bottom group, and each list holds that group's page
        /// metadata in order.
        /// </summary>
        private List<List<UIPageMeta>> _stacks = new List<List<UIPageMeta>>();

        public State PushGroup()
        {
            _stacks.Add(new List<UIPageMeta>());
            return this;
        }

        public State Push(UIPageMeta pageMeta)
        {
            // Appends to the group opened by the most recent PushGroup. Calling it before any
            // PushGroup indexes -1 and throws ArgumentOutOfRangeException.
            _stacks[_stacks.Count - 1].Add(pageMeta);
            return this;
        }

        public int groupCount
        {
            get { return _stacks.Count; }
        }

        internal List<UIPageMeta> GetGroup(int index)
        {
            // Returns the stored list itself, not a copy, so the caller shares it with this State.
            return _stacks[index];
        }
    }
}
