/*
 * Binds the dynamic list base to the horizontal axis. It builds a HorizontalLayoutGroup container
 * and width-fitted content, reads progress from the normalized x position, and sizes spacers,
 * items and the view by width. The base class calls these overrides during its layout pass.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIHorizontalDynamicListView : UIHorizontalOrVerticalDynamicList
{
    [SerializeField]
    private RectTransform _viewPort;

    protected override void BuildContentConfig()
    {
        BuildContentConfig(true);
    }

    protected override void BuildItemContainer()
    {
        BuildItemContainer(true);
    }

    protected override void SetLayoutMinSize(LayoutElement layout, float size)
    {
        SetLayoutMinSize(layout, size, true);
    }

    /// <summary>
    /// Each item adds this spacing in the base class's size sums, so it must match the container's
    /// layout group.
    /// </summary>
    protected override float spacing => itemContainer.GetComponent<HorizontalLayoutGroup>().spacing;

    protected override float ReadScrollProgress(Vector2 progress)
    {
        return progress.x;
    }

    /// <summary>
    /// Writes the base progress straight to x, where 0 is the left end, matching
    /// ReadScrollProgress; the result tells whether the value read back unchanged.
    /// </summary>
    protected override bool UpdateProgressToScroll()
    {
        scrollRect.horizontalNormalizedPosition = progress;
        return scrollRect.horizontalNormalizedPosition == progress;
    }

    protected override float nextFlexPreferSize
    {
        set { _nextFlexRect.preferredWidth = value; }
    }

    protected override float preFlexPreferSize
    {
        set { _preFlexRect.preferredWidth = value; }
    }

    protected override float GetPreferSize(RectTransform rect)
    {
        return LayoutUtility.GetPreferredWidth(rect);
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
            return _viewPort.rect.width;
        }
    }

    public RectTransform viewPort
    {
        get { return _viewPort; }
        set { _viewPort = value; }
    }
}
