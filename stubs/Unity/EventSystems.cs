// Stand-in for the Unity engine's UI event system (UnityEngine.EventSystems): the current EventSystem,
// whether the pointer is over the UI, pointer event data and the handler interfaces. Nothing dispatches
// pointer events by itself; the host calls the handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components. Declares no lifecycle methods, so subclasses may declare their own.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// The scene's event system. current is the first enabled one (the one enabled earliest that is still on).
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(s => s == null);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
            set
            {
                enabledSystems.Remove(value);
                if (value != null)
                    enabledSystems.Insert(0, value);
            }
        }

        void OnEnable()
        {
            if (!enabledSystems.Contains(this))
                enabledSystems.Add(this);
        }

        void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        void OnDestroy()
        {
            enabledSystems.Remove(this);
        }

        /// <summary>
        /// True when Input.mousePosition lies inside a UI element that takes raycasts: a live Graphic with
        /// raycastTarget on, enabled, active in the hierarchy and under a Canvas whose canvases are all enabled.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            Vector3 mouse = Input.mousePosition;
            Vector2 point = new Vector2(mouse.x, mouse.y);
            foreach (UnityEngine.UI.Graphic g in Engine.Live<UnityEngine.UI.Graphic>())
            {
                if (g == null || !g.raycastTarget || !g.enabled || !g.gameObject.activeInHierarchy)
                    continue;
                if (!UnderEnabledCanvas(g.transform))
                    continue;
                if (g.HitsScreenPoint(point))
                    return true;
            }
            return false;
        }

        // At least one Canvas on the object or above it, and none of them disabled.
        static bool UnderEnabledCanvas(Transform t)
        {
            bool found = false;
            for (; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c == null)
                    continue;
                if (!c.enabled)
                    return false;
                found = true;
            }
            return found;
        }
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>Data passed to event handlers, tied to the event system that sends it.</summary>
    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    /// <summary>A pointer event: where the pointer is and where it was pressed (screen pixels).</summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
