/*
 * Binds the dynamic list base to the vertical axis. It builds a VerticalLayoutGroup container and
 * height-fitted content, and sizes spacers, items and the view by height. Progress is flipped
 * against the ScrollRect's vertical position so that the list's 0 means the top.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIVerticalDynamicListView : UIHorizontalOrVerticalDynamicList
{
    [SerializeField]
    private RectTransform _viewPort;

    protected override void BuildContentConfig()
    {
        BuildContentConfig(false);
    }
    
    protected override void BuildItemContainer()
    {
        BuildItemContainer(false);
    }

    protected override void SetLayoutMinSize(LayoutElement layout, float size)
    {
        SetLayoutMinSize(layout, size, false);
    }

    /// <summary>
    /// Each item adds this spacing in the base class's size sums, so it must match the container's
    /// layout group.
    /// </summary>
    protected override float spacing => itemContainer.GetComponent<VerticalLayoutGroup>().spacing;

    protected override float ReadScrollProgress(Vector2 progress)
    {
        // The vertical normalized position is 1 at the top, so a scroll value of 0.8 becomes list
        // progress 0.2.
        return 1 - progress.y;
    }

    protected override bool UpdateProgressToScroll()
    {
        Debug.Log(Time.time + ":UpdageScrollProgress To " + (1 - progress));
        // Writes the flipped progress back; the result tells whether the ScrollRect kept exactly
        // that value.
        scrollRect.verticalNormalizedPosition = 1 - progress;
        return scrollRect.verticalNormalizedPosition == (1 - progress);
    }

    protected override float nextFlexPreferSize
    {
        set { _nextFlexRect.preferredHeight = value; }
    }

    protected override float preFlexPreferSize
    {
        set { _preFlexRect.preferredHeight = value; }
    }

    protected override float GetPreferSize(RectTransform rect)
    {
        return LayoutUtility.GetPreferredHeight(rect);
    }

    protected override float viewSize
    {
        get
        {
            // Falls back to the ScrollRect's viewport when none is serialized and keeps it in the
            // field.
            if (_viewPort == null)
            {
                _viewPort = scrollRect.viewport;
            }
            return _viewPort.rect.height;
        }
    }
}
