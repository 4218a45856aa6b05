// Stand-in for Unity's UI (UnityEngine.UI, Canvas, CanvasGroup, RectTransformUtility): the engine is not
// available here. Nothing is drawn: graphics keep their colour, text and sprite for Player.PrintScreen, buttons invoke
// onClick, scroll rects move their content by drags, layout groups and content size fitters arrange their children in
// LateUpdate (Unity lays out just after LateUpdate). Screen space: the root RectTransform covers Screen.width x height,
// children are placed by anchors, pivot, anchoredPosition and scale (rotation is ignored).
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// This Canvas has no members. Unity's Canvas has a render mode, a scale factor and sorting
    /// settings.
    /// </summary>
    public sealed class Canvas : Behaviour { }

    /// <summary>
    /// Only alpha is kept here. Unity's CanvasGroup also has interactable, blocksRaycasts and
    /// ignoreParentGroups.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public static class RectTransformUtility
    {
        // The pivot of rt in its parent's rect space: the anchor reference point (anchors lerped by the pivot) plus
        // anchoredPosition, as Unity places a RectTransform.
        static Vector2 PivotInParent(RectTransform rt, RectTransform parent)
        {
            var r = parent.rect;
            return new Vector2(r.x + r.width * (rt.anchorMin.x + (rt.anchorMax.x - rt.anchorMin.x) * rt.pivot.x) + rt.anchoredPosition.x,
                r.y + r.height * (rt.anchorMin.y + (rt.anchorMax.y - rt.anchorMin.y) * rt.pivot.y) + rt.anchoredPosition.y);
        }

        // Screen point of rt's pivot and the scale from its local units to screen pixels.
        internal static Vector2 ScreenPoint(RectTransform rt, out Vector2 scale)
        {
            var parent = rt.parent as RectTransform;
            scale = new Vector2(rt.localScale.x, rt.localScale.y);
            if (parent == null) return new Vector2(Screen.width * rt.pivot.x, Screen.height * rt.pivot.y);
            Vector2 ps;
            var origin = ScreenPoint(parent, out ps);
            var local = PivotInParent(rt, parent);
            scale = new Vector2(ps.x * scale.x, ps.y * scale.y);
            return new Vector2(origin.x + ps.x * local.x, origin.y + ps.y * local.y);
        }

        /// <summary>
        /// cam is ignored and the result is always true. Unity projects through the camera (null
        /// for an overlay canvas) and returns false when the point's ray misses the rectangle's
        /// plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 scale;
            var origin = ScreenPoint(rect, out scale);
            localPoint = new Vector2((screenPoint.x - origin.x) / scale.x, (screenPoint.y - origin.y) / scale.y);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public interface IMaterialModifier { Material GetModifiedMaterial(Material baseMaterial); }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        // Nothing is rendered, so there is no mesh or material to rebuild.
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>
        /// The sprite's pixel size is used as is. Unity divides it by the image's pixelsPerUnit,
        /// which is 1 with default sprite and canvas settings.
        /// </summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Only the component's own flag counts here. Unity's IsInteractable also turns false when
        /// an enclosing CanvasGroup has interactable off.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>
        /// Any pointer button clicks here. Unity's Button ignores every button but the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    /// <summary>
    /// This ScrollRect has no inertia, no scroll-wheel handling and no scrollbars, all of which
    /// Unity's ScrollRect has.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStart, m_ContentStart;
        [NonSerialized] float[] m_Prev = new float[6];

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        // Content and view bounds in the view's rect space ([0] x, [1] y). Content smaller than the view counts as
        // the view's size, placed by the content's pivot (as Unity's ScrollRect does).
        void Bounds(float[] vMin, float[] vSize, float[] cMin, float[] cSize)
        {
            var vr = viewRect.rect;
            var cr = m_Content.rect;
            Vector2 vs, cs;
            var vp = RectTransformUtility.ScreenPoint(viewRect, out vs);
            var cp = RectTransformUtility.ScreenPoint(m_Content, out cs);
            vMin[0] = vr.x; vMin[1] = vr.y; vSize[0] = vr.width; vSize[1] = vr.height;
            cMin[0] = (cp.x + cs.x * cr.x - vp.x) / vs.x; cMin[1] = (cp.y + cs.y * cr.y - vp.y) / vs.y;
            cSize[0] = cr.width * cs.x / vs.x; cSize[1] = cr.height * cs.y / vs.y;
            for (int a = 0; a < 2; a++)
                if (cSize[a] < vSize[a])
                {
                    cMin[a] -= (vSize[a] - cSize[a]) * (a == 0 ? m_Content.pivot.x : m_Content.pivot.y);
                    cSize[a] = vSize[a];
                }
        }

        float GetNormalized(int a)
        {
            float[] vMin = new float[2], vSize = new float[2], cMin = new float[2], cSize = new float[2];
            Bounds(vMin, vSize, cMin, cSize);
            if (cSize[a] <= vSize[a]) return vMin[a] > cMin[a] ? 1f : 0f;
            return (vMin[a] - cMin[a]) / (cSize[a] - vSize[a]);
        }

        void SetNormalized(float value, int a)
        {
            float[] vMin = new float[2], vSize = new float[2], cMin = new float[2], cSize = new float[2];
            Bounds(vMin, vSize, cMin, cSize);
            var move = vMin[a] - value * (cSize[a] - vSize[a]) - cMin[a];
            if (Mathf.Abs(move) > 0.01f) m_Content.anchoredPosition += a == 0 ? new Vector2(move, 0f) : new Vector2(0f, move);
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        // Content moves only by drags and the elastic return; there is no inertia to stop (and Unity's StopMovement
        // does not stop the elastic return either).
        public void StopMovement() { }

        // How far the content, moved by delta, must move back to stay within the view.
        Vector2 CalculateOffset(Vector2 delta)
        {
            var off = new float[2];
            if (m_MovementType != MovementType.Unrestricted)
            {
                float[] vMin = new float[2], vSize = new float[2], cMin = new float[2], cSize = new float[2];
                Bounds(vMin, vSize, cMin, cSize);
                for (int a = 0; a < 2; a++)
                {
                    if (!(a == 0 ? m_Horizontal : m_Vertical)) continue;
                    var min = cMin[a] + (a == 0 ? delta.x : delta.y);
                    if (min > vMin[a]) off[a] = vMin[a] - min;
                    else if (min + cSize[a] < vMin[a] + vSize[a]) off[a] = vMin[a] + vSize[a] - min - cSize[a];
                }
            }
            return new Vector2(off[0], off[1]);
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1 - 1 / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1)) * viewSize * Math.Sign(overStretching);
        }

        void SetContentAnchoredPosition(Vector2 position)
        {
            var old = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = old.x;
            if (!m_Vertical) position.y = old.y;
            if (position.x == old.x && position.y == old.y) return;
            m_Content.anchoredPosition = position;
            NotifyIfChanged();
        }

        // onValueChanged fires when the content's position or size, or the view's size, changed since it last fired.
        // Unity checks this in LateUpdate; here it is checked at each drag step too, as a drag runs between frames.
        void NotifyIfChanged()
        {
            var p = m_Content.anchoredPosition;
            var cr = m_Content.rect;
            var vr = viewRect.rect;
            var now = new[] { p.x, p.y, cr.width, cr.height, vr.width, vr.height };
            if (now.SequenceEqual(m_Prev)) return;
            m_Prev = now;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            // Content that is out of bounds snaps back in one step. Unity's Elastic mode eases it
            // back over the elasticity time.
            if (!m_Dragging)
            {
                var offset = CalculateOffset(Vector2.zero);
                SetContentAnchoredPosition(m_Content.anchoredPosition + offset);
            }
            NotifyIfChanged();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // A drag starts with any button here. Unity's ScrollRect starts drags only with the
            // left button.
            if (!IsActive() || m_Content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out m_PointerStart);
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive()) return;
            Vector2 cursor;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out cursor);
            var position = m_ContentStart + (cursor - m_PointerStart);
            var offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                var vr = viewRect.rect;
                if (offset.x != 0) position.x -= RubberDelta(offset.x, vr.width);
                if (offset.y != 0) position.y -= RubberDelta(offset.y, vr.height);
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }
    }

    // Layout: a child's size along an axis is its LayoutElement's values over its layout group's, and a child with
    // neither keeps its own size. Groups stretch their children across the other axis (Unity's defaults).
    public class LayoutElement : UIBehaviour
    {
        /// <summary>
        /// There are no flexible sizes, ignoreLayout or layoutPriority, which Unity's LayoutElement
        /// has, so a child never grows into spare space.
        /// </summary>
        [SerializeField] float m_MinWidth = -1;
        [SerializeField] float m_MinHeight = -1;
        [SerializeField] float m_PreferredWidth = -1;
        [SerializeField] float m_PreferredHeight = -1;
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect) { return GetSize(rect, 0, true); }
        public static float GetPreferredHeight(RectTransform rect) { return GetSize(rect, 1, true); }

        internal static bool HasLayout(RectTransform rect)
        {
            var g = rect.GetComponent<HorizontalOrVerticalLayoutGroup>();
            var e = rect.GetComponent<LayoutElement>();
            return (g != null && g.enabled) || (e != null && e.enabled);
        }

        internal static float GetSize(RectTransform rect, int axis, bool preferred)
        {
            float min = 0, pref = 0;
            var g = rect.GetComponent<HorizontalOrVerticalLayoutGroup>();
            if (g != null && g.enabled) { min = g.Calc(axis, false); pref = g.Calc(axis, true); }
            var e = rect.GetComponent<LayoutElement>();
            if (e != null && e.enabled)
            {
                var m = axis == 0 ? e.minWidth : e.minHeight;
                var p = axis == 0 ? e.preferredWidth : e.preferredHeight;
                if (m >= 0) min = m;
                if (p >= 0) pref = p;
            }
            return preferred ? Mathf.Max(min, pref) : min;
        }

        internal static float ChildSize(RectTransform child, int axis, bool preferred)
        {
            return HasLayout(child) ? GetSize(child, axis, preferred) : axis == 0 ? child.rect.width : child.rect.height;
        }

        // Sets rect's size along an axis whatever its anchors (Unity's SetSizeWithCurrentAnchors).
        internal static void SetSize(RectTransform rect, int axis, float size)
        {
            var parent = rect.parent as RectTransform;
            var ps = parent == null ? Vector2.zero : parent.rect.size;
            var d = rect.sizeDelta;
            if (axis == 0) d.x = size - ps.x * (rect.anchorMax.x - rect.anchorMin.x);
            else d.y = size - ps.y * (rect.anchorMax.y - rect.anchorMin.y);
            rect.sizeDelta = d;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        /// <summary>
        /// Spacing is the only setting here. Unity's layout groups also have padding, child
        /// alignment and the child control and force-expand options.
        /// </summary>
        [SerializeField] protected float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        internal abstract int Axis { get; }

        RectTransform[] Children
        {
            get { return transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).OfType<RectTransform>().ToArray(); }
        }

        // Min or preferred size: children in a row along the group's axis, the largest child across it.
        internal float Calc(int axis, bool preferred)
        {
            var sizes = Children.Select(c => LayoutUtility.ChildSize(c, axis, preferred)).ToArray();
            if (axis != Axis) return sizes.Length == 0 ? 0 : sizes.Max();
            return sizes.Sum() + m_Spacing * Math.Max(0, sizes.Length - 1);
        }

        // Places the children from the top-left corner along the axis, each at its preferred size.
        protected virtual void LateUpdate()
        {
            var r = ((RectTransform)transform).rect;
            float pos = 0;
            foreach (var c in Children)
            {
                var size = LayoutUtility.ChildSize(c, Axis, true);
                c.anchorMin = c.anchorMax = new Vector2(0f, 1f);
                if (Axis == 0)
                {
                    c.sizeDelta = new Vector2(size, r.height);
                    c.anchoredPosition = new Vector2(pos + size * c.pivot.x, -r.height * (1 - c.pivot.y));
                }
                else
                {
                    c.sizeDelta = new Vector2(r.width, size);
                    c.anchoredPosition = new Vector2(r.width * c.pivot.x, -pos - size * (1 - c.pivot.y));
                }
                pos += size + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override int Axis { get { return 0; } } }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override int Axis { get { return 1; } } }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] FitMode m_HorizontalFit;
        [SerializeField] FitMode m_VerticalFit;
        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        protected virtual void LateUpdate()
        {
            var rect = (RectTransform)transform;
            if (m_HorizontalFit != FitMode.Unconstrained) LayoutUtility.SetSize(rect, 0, LayoutUtility.GetSize(rect, 0, m_HorizontalFit == FitMode.PreferredSize));
            if (m_VerticalFit != FitMode.Unconstrained) LayoutUtility.SetSize(rect, 1, LayoutUtility.GetSize(rect, 1, m_VerticalFit == FitMode.PreferredSize));
        }
    }

    /// <summary>
    /// Only the normal is kept. Unity's UIVertex also has position, colour, tangent and UV
    /// channels.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 normal;
    }

    /// <summary>
    /// This VertexHelper holds no vertices and offers no way to add them, so currentVertCount is
    /// always 0. Unity's VertexHelper is filled from the graphic's mesh and has AddVert and
    /// AddTriangle.
    /// </summary>
    public class VertexHelper
    {
        readonly System.Collections.Generic.List<UIVertex> m_Verts = new System.Collections.Generic.List<UIVertex>();
        public int currentVertCount { get { return m_Verts.Count; } }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
