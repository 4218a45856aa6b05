// Stand-in for UnityEngine.EventSystems (engine not available here): the event system component, the pointer
// event data and the handler interfaces the scripts implement. Player.Tap/Drag (PlayerScreen.cs) deliver the events.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Pointer events here carry only a position and a press position.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current { get { return s_Systems.Count > 0 ? s_Systems[0] : null; } }

        [SerializeField] int m_DragThreshold = 10;
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        protected virtual void OnEnable() { s_Systems.Add(this); }
        protected virtual void OnDisable() { s_Systems.Remove(this); }
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored, unlike Unity's PointerEventData, which keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
