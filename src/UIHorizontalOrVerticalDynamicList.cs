/*
 * Implements a virtualized scrolling list. Only data items whose slots overlap the visible window
 * get a RectTransform from onRequestItem. Two LayoutElement spacers, before and after the item
 * container, stand in for the items that are not rendered. Each frame, Update calls UpdateIfDirty,
 * which runs MakeUpdate when data, progress or sizes changed and then pushes progress back to the
 * ScrollRect. Item sizes are measured preferred sizes kept in _overrideItemSize, with minItemSize
 * for unmeasured items; subclasses choose the axis, layout group and normalized coordinate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public abstract class UIHorizontalOrVerticalDynamicList : MonoBehaviour
{
    [SerializeField]
    protected LayoutElement _preFlexRect;

    [SerializeField]
    protected LayoutElement _nextFlexRect;

    [SerializeField]
    private RectTransform _itemContainer;

    public RectTransform itemContainer
    {
        get { return _itemContainer; }
    }

    public ScrollRect scrollRect
    {
        get { return GetComponent<ScrollRect>(); }
    }

    /// <summary>
    /// Called as (data, dataIndex); when it returns null, RequestItem adds nothing to
    /// _renderTransforms.
    /// </summary>
    private Func<object, int, RectTransform> _onRequestItem;

    public Func<object, int, RectTransform> onRequestItem
    {
        set { _onRequestItem = value; }
    }

    /// <summary>
    /// Receives views leaving the window after they are deactivated; without it, those views are
    /// destroyed.
    /// </summary>
    private Action<RectTransform> _onReleaseItem;

    public Action<RectTransform> onReleaseItem
    {
        set { _onReleaseItem = value; }
    }

    /// <summary>
    /// _datas is the current list. _oldDatas holds the previous list until the next MakeUpdate,
    /// which compares rendered slots by index using _comparsion.
    /// </summary>
    private List<object> _datas;
    private bool _dirty;
    private Func<object, object, bool> _comparsion;
    private List<object> _oldDatas;
    /// <summary>
    /// Set when a view is created or a size is overridden, so MakeUpdate re-measures every rendered
    /// item before it computes the window.
    /// </summary>
    private bool _itemSizeDirty;
    private void Awake()
    {
        Reset();
    }

    /// <summary>
    /// Measured size per data index; an index with no entry counts as _minItemSize in every size
    /// sum.
    /// </summary>
    private Dictionary<int, float> _overrideItemSize = new Dictionary<int, float>();
    /// <summary>
    /// The first two onValueChanged calls are swallowed and answered by re-applying progress, so
    /// early value changes do not overwrite the stored progress.
    /// </summary>
    private int _ignoreFrameCount = 2;
    private float _minItemSize = 10;
    /// <summary>
    /// Data indices whose views are rebuilt on the next pass even when the comparison reports equal
    /// data.
    /// </summary>
    private HashSet<int> _forceDirtyMap = new HashSet<int>();
    /// <summary>
    /// Live views in data order: element k shows data index _renderDataStartIndex + k.
    /// </summary>
    private List<RectTransform> _renderTransforms = new List<RectTransform>();
    private WaitForEndOfFrame _waitForEndFrame = new WaitForEndOfFrame();

    /// <summary>
    /// Finds or creates the PreFlexRect and NextFlexRect spacers as the first and last children of
    /// the content, so the item container sits between them. References that are already set are
    /// kept.
    /// </summary>
    private void BuildFlexRect()
    {
        if (_preFlexRect == null)
        {
            var trans = scrollRect.content.Find("PreFlexRect");
            if (trans == null)
            {
                trans = new GameObject("PreFlexRect").AddComponent<RectTransform>();
                trans.SetParent(scrollRect.content);
                trans.localScale = Vector3.one;
                trans.localPosition = Vector3.zero;
                trans.SetAsFirstSibling();
            }
            _preFlexRect = trans.GetComponent<LayoutElement>();
            if (_preFlexRect == null)
            {
                _preFlexRect = trans.gameObject.AddComponent<LayoutElement>();
            }
        }

        if (_nextFlexRect == null)
        {
            var trans = scrollRect.content.Find("NextFlexRect");
            if (trans == null)
            {
                trans = new GameObject("NextFlexRect").AddComponent<RectTransform>();
                trans.SetParent(scrollRect.content);
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                trans.SetAsLastSibling();
            }
            _nextFlexRect = trans.GetComponent<LayoutElement>();
            if (_nextFlexRect == null)
            {
                _nextFlexRect = trans.gameObject.AddComponent<LayoutElement>();
            }
        }
    }

    /// <summary>
    /// Finds or creates ItemContainer with the layout group for the axis; sibling index 1 puts it
    /// right after PreFlexRect.
    /// </summary>
    protected void BuildItemContainer(bool horizontal)
    {
        if (_itemContainer == null)
        {
            _itemContainer = scrollRect.content.Find("ItemContainer") as RectTransform;
            if (_itemContainer == null)
            {
                _itemContainer = new GameObject("ItemContainer").AddComponent<RectTransform>();
                if (!horizontal)
                {
                    var layout = _itemContainer.GetComponent<VerticalLayoutGroup>();
                    if (layout == null)
                    {
                        layout = _itemContainer.gameObject.AddComponent<VerticalLayoutGroup>();
                    }
                }
                else
                {
                    var layout = _itemContainer.GetComponent<HorizontalLayoutGroup>();
                    if (layout == null)
                    {
                        layout = _itemContainer.gameObject.AddComponent<HorizontalLayoutGroup>();
                    }
                }
                _itemContainer.SetParent(scrollRect.content);
                _itemContainer.localPosition = Vector3.zero;
                _itemContainer.localScale = Vector3.one;
                _itemContainer.SetSiblingIndex(1);
            }
        }
    }

    /// <summary>
    /// A new fitter fits the preferred size along the scroll axis only; a fitter that already
    /// exists keeps its own settings.
    /// </summary>
    protected void BuildContentConfig(bool horizontal)
    {
        ContentSizeFitter fitter = scrollRect.content.GetComponent<ContentSizeFitter>();
        if (fitter == null)
        {
            fitter = scrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
            fitter.verticalFit = horizontal ? ContentSizeFitter.FitMode.Unconstrained : ContentSizeFitter.FitMode.PreferredSize;
            fitter.horizontalFit = horizontal ? ContentSizeFitter.FitMode.PreferredSize : ContentSizeFitter.FitMode.Unconstrained;
        }
    }

    protected abstract void BuildItemContainer();
    protected abstract void BuildContentConfig();
    protected abstract void SetLayoutMinSize(LayoutElement layout, float size);

    /// <summary>
    /// Runs from Awake and again from Setup; each build step creates only what is missing, so
    /// repeat calls add nothing.
    /// </summary>
    private void Reset()
    {
        BuildFlexRect();
        BuildItemContainer();
        BuildContentConfig();
    }

    private void OnEnable()
    {
        _preFlexRect.gameObject.SetActive(true);
        _nextFlexRect.gameObject.SetActive(true);
        // Paired with RemoveListener in OnDisable, so each enable adds exactly one listener.
        scrollRect.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnDisable()
    {
        scrollRect.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void OnDestroy()
    {
        // Views go to the release callback before the callbacks are cleared.
        RecycleAll();
        _onReleaseItem = null;
        _onRequestItem = null;
        _comparsion = null;
    }
    private void OnValueChanged(Vector2 progress)
    {
        if (_ignoreFrameCount > 0)
        {
            _ignoreFrameCount--;
            Debug.Log(Time.time + ",OnValueChanged Ignore");
            UpdateProgressToScroll();
            return;
        }
        // Progress is kept on the list's own scale, where 0 is the start of the data; subclasses
        // convert from the ScrollRect's coordinate.
        _progress = ReadScrollProgress(progress);
        _dirty = true;
        Debug.Log(Time.time + ":OnValueChanged:" + progress);
    }

    protected abstract float spacing { get; }

    public float minItemSize
    {
        get { return _minItemSize; }
    }

    /// <summary>
    /// Starts over with a new data set: measured sizes are cleared, all views are released and
    /// progress goes to 0. A start of 0 and an end of -1 mark an empty render window. comparsion
    /// decides whether an old and a new datum can keep the same view.
    /// </summary>
    public virtual void Setup(object[] datas, float minItemSize, Func<object, object, bool> comparsion)
    {
        Reset();
        this._minItemSize = minItemSize;
        _oldDatas = null;
        this._datas = new List<object>(datas);
        _nextFlexRect.preferredHeight = 0;
        _preFlexRect.preferredHeight = 0;
        _dirty = true;
        //重建
        _renderDataStartIndex = 0;
        _renderDataEndIndex = -1;
        this._comparsion = comparsion;
        RecycleAll();
        _overrideItemSize.Clear();
        progress = 0;
    }

    private void RecycleAll()
    {
        while (_renderTransforms.Count > 0)
        {
            RecycleItem(0);
        }
    }

    /// <summary>
    /// Keeps the old list so MakeUpdate rebuilds only the rendered slots whose data changed at the
    /// same index; measured sizes stay keyed by index.
    /// </summary>
    public void UpdateDatas(object[] datas)
    {
        _oldDatas = _datas;
        this._datas = new List<object>(datas);
        _dirty = true;
    }

    /// <summary>
    /// Setting _oldDatas to the current list makes MakeUpdate run its comparison pass, which
    /// rebuilds these indices.
    /// </summary>
    public void MarkItemsDirty(int[] itemIndexs)
    {
        for (var i = 0; i < itemIndexs.Length; i++)
        {
            _forceDirtyMap.Add(itemIndexs[i]);
        }
        _dirty = true;
        _oldDatas = _datas;
    }

    public void MarkItemDirty(int itemIndex)
    {
        _forceDirtyMap.Add(itemIndex);
        _dirty = true;
        _oldDatas = _datas;
    }

    public void Clear()
    {
        // Keeps the minItemSize and comparison from the last Setup.
        Setup(new object[] { }, _minItemSize, _comparsion);
    }

    public void AppendData(object[] appendDatas)
    {
        // Appending leaves existing indices in place, so measured sizes and dirty marks stay
        // valid.
        _oldDatas = _datas;
        _datas = new List<object>(_oldDatas);
        _datas.AddRange(appendDatas);
        _dirty = true;
    }

    public void InsertDataFront(object[] insertDatas)
    {
        // _oldDatas keeps the old positions, so after the insert the comparison pass sees shifted
        // data at each rendered index and rebuilds those views.
        _oldDatas = _datas;
        _datas = new List<object>(_oldDatas);
        _datas.InsertRange(0, insertDatas);
        ShiftItemMarks(0, insertDatas.Length);
        _dirty = true;
    }

    public void InsertData(int index, object[] insertDatas)
    {
        _oldDatas = _datas;
        _datas = new List<object>(_oldDatas);
        _datas.InsertRange(index, insertDatas);
        ShiftItemMarks(index, insertDatas.Length);
        _dirty = true;
    }

    // Measured sizes and dirty marks at or after index move on with their items.
    private void ShiftItemMarks(int index, int count)
    {
        // Example: inserting 2 items at index 3 moves a size stored at 5 to 7 and leaves one
        // stored at 2 in place.
        _overrideItemSize = _overrideItemSize.ToDictionary(p => p.Key < index ? p.Key : p.Key + count, p => p.Value);
        _forceDirtyMap = new HashSet<int>(_forceDirtyMap.Select(i => i < index ? i : i + count));
    }

    /// <summary>
    /// MakeUpdate also calls this with measured preferred sizes; the dirty flags make the next pass
    /// re-measure and rebuild the window.
    /// </summary>
    public void OverrideItemSize(int dataIndex, float size)
    {
        if (!_overrideItemSize.ContainsKey(dataIndex))
        {
            _overrideItemSize.Add(dataIndex, size);
        }
        else if (_overrideItemSize[dataIndex] != size)
        {
            _overrideItemSize[dataIndex] = size;
        }
        _itemSizeDirty = true;
        _dirty = true;
    }

    protected void SetLayoutMinSize(LayoutElement layout, float size, bool horizontal)
    {
        if (horizontal)
        {
            layout.minWidth = size;
        }
        else
        {
            layout.minHeight = size;
        }
    }

    /// <summary>
    /// Puts the view under the container at siblingIndex and records it at renderIndex. The min
    /// size set here is what the item gets until the next pass measures its preferred size.
    /// </summary>
    private RectTransform RequestItem(int dataIndex, int renderIndex, int siblingIndex)
    {
        var data = _datas[dataIndex];
        var item = _onRequestItem(data, dataIndex);
        if (item == null)
        {
            return null;
        }
        item.SetParent(_itemContainer, false);
        item.SetSiblingIndex(siblingIndex);
        var layout = item.GetComponent<LayoutElement>();
        if (layout == null)
        {
            layout = item.gameObject.AddComponent<LayoutElement>();
        }
        _renderTransforms.Insert(renderIndex, item);
        _itemSizeDirty = true;
        SetLayoutMinSize(layout, _minItemSize);
        return item;
    }

    private void RecycleItem(RectTransform item)
    {
        item.gameObject.SetActive(false);
        if (_onReleaseItem != null)
        {
            _onReleaseItem(item);
        }
        else
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Removes the view at renderIndex and returns its sibling slot, so a replacement can take the
    /// same place.
    /// </summary>
    private int RecycleItem(int renderIndex)
    {
        var item = _renderTransforms[renderIndex];
        var siblingIndex = item.GetSiblingIndex();
        _renderTransforms.RemoveAt(renderIndex);
        item.gameObject.SetActive(false);
        if (_onReleaseItem != null)
        {
            _onReleaseItem(item);
        }
        else
        {
            Destroy(item.gameObject);
        }
        return siblingIndex;
    }

    /// <summary>
    /// Every item adds its size plus one spacing, the last item included. Example: three items of
    /// min 10, one of them measured at 30, with spacing 5, give 15+15+35=65.
    /// </summary>
    public float contentSize
    {
        get
        {
            var result = 0f;
            for (int i = 0; i < _datas.Count; i++)
            {
                if (_overrideItemSize.ContainsKey(i))
                {
                    result += _overrideItemSize[i];
                }
                else
                {
                    result += _minItemSize;
                }
                result += spacing;
            }
            return result;
        }
    }

    public float progress
    {
        get { return _progress; }
        set
        {
            _progress = value;
            _dirty = true;
            _progressDirty = true;
            Debug.Log(Time.time + ":setProgress:" + value);
        }
    }
    //计算出第一个容器位置
    private int IndexRenderStart(float preViewSize, out float preContentSize)
    {
        // Adds up sizes from the start until the total passes preViewSize, returning that index
        // and, in preContentSize, the size of everything before it. Example: sizes 10, spacing 0,
        // preViewSize 25 give index 2 and 20. When nothing passes it, the last index comes back
        // with the full total.
        var currSize = 0f;
        for (int i = 0; i < _datas.Count; i++)
        {
            preContentSize = currSize;
            if (_overrideItemSize.ContainsKey(i))
            {
                currSize += _overrideItemSize[i];
            }
            else
            {
                currSize += _minItemSize;
            }
            currSize += spacing;
            if (currSize > preViewSize)
            {
                return i;
            }
        }
        preContentSize = currSize;
        return _datas.Count - 1;
    }

    //计算出最后容器
    private int IndexRenderEnd(float nextViewSize, out float nextContentSize)
    {
        // Mirror of IndexRenderStart from the end: gives the last index to render and, in
        // nextContentSize, the size of the items after it. It gives 0 with the full total when
        // nothing passes nextViewSize.
        var currSize = 0f;
        for (int i = _datas.Count - 1; i >= 0; i--)
        {
            nextContentSize = currSize;
            if (_overrideItemSize.ContainsKey(i))
            {
                currSize += _overrideItemSize[i];
            }
            else
            {
                currSize += _minItemSize;
            }
            currSize += spacing;
            if (currSize > nextViewSize)
            {
                return i;
            }
        }
        nextContentSize = currSize;
        return 0;
    }

    public int IndexOfData(object data)
    {
        return _datas.IndexOf(data);
    }

    public RectTransform IndexOfRendererByData(object data)
    {
        var index = _datas.IndexOf(data);
        return IndexOfRenderer(index);
    }

    public RectTransform IndexOfRenderer(int dataIndex)
    {
        // Maps a data index to its view by its offset from the window start; the result is null
        // outside the window, including the -1 that IndexOf gives for missing data.
        var renderIndex = dataIndex - _renderDataStartIndex;
        if (renderIndex < 0 || renderIndex > _renderTransforms.Count - 1)
        {
            return null;
        }
        return _renderTransforms[renderIndex];
    }

    public object GetData(int index)
    {
        if (index < 0 || index >= _datas.Count)
        {
            throw new ArgumentOutOfRangeException("index", "index = " + index);
        }
        return _datas[index];
    }

    protected abstract float ReadScrollProgress(Vector2 progress);
    protected abstract bool UpdateProgressToScroll();
    protected abstract float preFlexPreferSize { set; }
    protected abstract float nextFlexPreferSize { set; }
    protected abstract float GetPreferSize(RectTransform rect);
    protected abstract float viewSize { get; }

    public int renderDataStartIndex
    {
        get { return _renderDataStartIndex; }
    }

    public int renderDataEndIndex
    {
        get { return _renderDataEndIndex; }
    }

    private void MakeUpdate()
    {
        if (_datas == null)
        {
            return;
        }

        // Re-measures each rendered view. OverrideItemSize sets _itemSizeDirty again, so the flag
        // is cleared after the loop.
        if (_itemSizeDirty)
        {
            for (int i = _renderDataStartIndex; i <= _renderDataEndIndex; i++)
            {
                var size = GetPreferSize(_renderTransforms[i - _renderDataStartIndex]);
                OverrideItemSize(i, size);
            }
            _itemSizeDirty = false;
        }

        var allSize = contentSize;
        var progress = this.progress;
        var viewSize = this.viewSize;

        // preSize is the hidden length before the view. Example: total 1000, view 200 and progress
        // 0.25 give preSize 200 and nextSize 600.
        var preSize = (allSize - viewSize) * progress;
        var nextSize = allSize - viewSize - preSize;

        float preContentSize;
        float nextContentSize;

        var startIndex = IndexRenderStart(preSize, out preContentSize);
        var endIndex = IndexRenderEnd(nextSize, out nextContentSize);

        if (startIndex < 0) startIndex = 0;
        if (endIndex > _datas.Count - 1) endIndex = _datas.Count - 1;

        // The spacers take the size of the items that are not rendered, so the content keeps
        // roughly its full length.
        preFlexPreferSize = preContentSize;
        nextFlexPreferSize = nextContentSize;

        // Only indices in both the old and new windows can hold a stale view. Each one whose data
        // differs by _comparsion, or that is marked dirty, is recycled and replaced at the same
        // render and sibling slot.
        var forceStartIndex = Mathf.Max(_renderDataStartIndex, startIndex);
        var forceEndIndex = Mathf.Min(_renderDataEndIndex, endIndex);
        while (forceStartIndex <= forceEndIndex && _oldDatas != null && _oldDatas.Count > 0)
        {
            var old = _oldDatas[forceStartIndex];
            var curr = _datas[forceStartIndex];
            if (_comparsion(old, curr) && !_forceDirtyMap.Contains(forceStartIndex))
            {
                forceStartIndex++;
                continue;
            }
            else
            {
                _forceDirtyMap.Remove(forceStartIndex);
            }
            var renderIndex = forceStartIndex - _renderDataStartIndex;
            var siblingIndex = RecycleItem(renderIndex);
            RequestItem(forceStartIndex, renderIndex, siblingIndex);
            forceStartIndex++;
        }
        // Clearing _oldDatas turns the comparison pass off until the next data change.
        _oldDatas = null;
        // When the window start moves forward, views are dropped from the front until the start
        // reaches startIndex or no views remain.
        if (startIndex > _renderDataStartIndex)
        {
            while (_renderTransforms.Count > 0)
            {
                RecycleItem(0);
                _renderDataStartIndex++;
                if (startIndex == _renderDataStartIndex)
                {
                    break;
                }
            }
            _renderDataStartIndex = startIndex;
        }

        // When the window end moves back, views are dropped from the back in the same way.
        if (endIndex < _renderDataEndIndex)
        {
            while (_renderTransforms.Count > 0)
            {
                RecycleItem(_renderTransforms.Count - 1);
                _renderDataEndIndex--;
                if (endIndex == _renderDataEndIndex)
                {
                    break;
                }
            }
            _renderDataEndIndex = endIndex;
        }

        // When the start moves back, views are added at the front in descending order at render
        // and sibling index 0. The cap at endIndex keeps this fill from overlapping the back fill.
        if (startIndex < _renderDataStartIndex)
        {
            for (int i = Mathf.Min(_renderDataStartIndex - 1, endIndex); i >= startIndex; i--)
            {
                RequestItem(i, 0, 0);
            }
            _renderDataStartIndex = startIndex;
        }
        if (endIndex > _renderDataEndIndex)
        {
            // Starts no earlier than startIndex, so a jump past the old window does not create
            // views before the new start.
            for (int i = Mathf.Max(_renderDataEndIndex + 1, startIndex); i <= endIndex; i++)
            {
                RequestItem(i, _renderTransforms.Count, _itemContainer.childCount);
            }
            _renderDataEndIndex = endIndex;
        }


    }

    private bool _progressDirty;
    private float _progress;
    private bool _ignoreNextScrollValueChanged;
    private IEnumerator _Update()
    {
        yield break;
    }

    private int _renderDataStartIndex;
    private int _renderDataEndIndex;

    private void Update()
    {
        UpdateIfDirty();
    }

    /// <summary>
    /// MakeUpdate runs before the progress push, so the spacers and items already match the new
    /// progress when the ScrollRect position is set.
    /// </summary>
    public void UpdateIfDirty()
    {
        if (_dirty)
        {
            MakeUpdate();
            _dirty = false;
        }
        if (_progressDirty)
        {
            UpdateProgressToScroll();
            _progressDirty = false;
        }
    }
}
