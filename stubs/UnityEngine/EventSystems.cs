// Stand-in for Unity's UnityEngine.EventSystems: the EventSystem turning the host's touches (or mouse) into pointer events on the topmost UI raycast target, raycasters, handler interfaces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is dropped here, whereas Unity's BaseEventData keeps it for
        /// its currentInputModule and selectedObject members.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        // Screen Space Overlay canvases only: there is no event camera.
        public Camera pressEventCamera => null;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float depth;
        public int sortingOrder;
        public Vector2 screenPosition;
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => Engine.All<EventSystem>().FirstOrDefault();
        public int pixelDragThreshold = 10;
        GameObject m_Selected;
        readonly Dictionary<int, PointerEventData> m_Pointers = new Dictionary<int, PointerEventData>();

        public GameObject currentSelectedGameObject => m_Selected != null ? m_Selected : null;
        /// <summary>
        /// Only stores the object in this stub; Unity's SetSelectedGameObject also sends a deselect
        /// event to the previous selection and a select event to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => m_Selected = selected;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in Engine.All<BaseRaycaster>().ToList()) r.Raycast(eventData, raycastResults);
            // Orders by sortingOrder and then depth only, highest first; Unity's comparer also
            // weighs the raycaster module, sorting layer, distance and index.
            var sorted = raycastResults.OrderByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        // True while that pointer (touch fingerId, or -1 for the mouse) is down, or went down or up this frame, over a raycast target.
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2? at = null;
            foreach (var t in Input.touches) if (t.fingerId == pointerId) at = t.position;
            if (pointerId < 0 && (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))) at = Input.mousePosition;
            return at.HasValue && Hit(at.Value).gameObject != null;
        }

        RaycastResult Hit(Vector2 position)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = position }, results);
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Pointers are handled by the event system itself, with no input module and no pointer
        /// enter or exit events; Unity's EventSystem ticks its current input module, which does
        /// this work and sends those events as well.
        /// </summary>
        void Update()
        {
            if (current != this) return;
            var points = new List<(int id, Vector2 pos, bool up)>();
            if (Input.touchCount > 0)
                foreach (var t in Input.touches) points.Add((t.fingerId, t.position, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled));
            else if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0)) points.Add((-1, Input.mousePosition, !Input.GetMouseButton(0)));
            foreach (var id in m_Pointers.Keys.ToList())
                if (!points.Any(p => p.id == id)) points.Add((id, m_Pointers[id].position, true));
            foreach (var p in points)
            {
                if (!m_Pointers.TryGetValue(p.id, out var e)) e = Press(p.id, p.pos);
                else Move(e, p.pos);
                if (p.up) Release(e);
            }
        }

        PointerEventData Press(int id, Vector2 pos)
        {
            var e = new PointerEventData(this) { pointerId = id, position = pos, pressPosition = pos, eligibleForClick = true };
            var hit = Hit(pos);
            var over = hit.gameObject;
            e.pointerCurrentRaycast = e.pointerPressRaycast = hit;
            m_Selected = Handler<UI.Selectable>(over);
            e.rawPointerPress = over;
            e.pointerPress = Execute<IPointerDownHandler>(Handler<IPointerDownHandler>(over), h => h.OnPointerDown(e)) ?? Handler<IPointerClickHandler>(over);
            e.pointerDrag = Handler<IDragHandler>(over);
            m_Pointers[id] = e;
            return e;
        }

        void Move(PointerEventData e, Vector2 pos)
        {
            e.delta = pos - e.position;
            e.position = pos;
            if (e.pointerDrag == null) return;
            if (!e.dragging && (pos - e.pressPosition).magnitude >= pixelDragThreshold)
            {
                Execute<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                e.dragging = true;
                e.eligibleForClick = false;
                if (e.pointerPress != e.pointerDrag)
                {
                    Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                    e.pointerPress = null;
                }
            }
            if (e.dragging && e.delta.sqrMagnitude > 0) Execute<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
        }

        void Release(PointerEventData e)
        {
            m_Pointers.Remove(e.pointerId);
            var hit = Hit(e.position);
            e.pointerCurrentRaycast = hit;
            Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
            if (e.eligibleForClick && e.pointerPress != null && e.pointerPress == Handler<IPointerClickHandler>(hit.gameObject))
                Execute<IPointerClickHandler>(e.pointerPress, h => h.OnPointerClick(e));
            if (e.dragging) Execute<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
            e.dragging = false;
        }

        static bool Live(Component c) => !(c is Behaviour b) || b.isActiveAndEnabled;

        // The object itself or its first ancestor with an enabled component of type T.
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.components.Any(c => c is T && Live(c))) return t.gameObject;
            return null;
        }

        // Calls the handler on every live component of go implementing T; go, or null when go is null.
        static GameObject Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null) return null;
            foreach (var c in go.components.ToList())
                if (c is T h && Live(c) && !c.destroyed) Engine.Run(() => call(h), c.GetType().Name + "." + typeof(T).Name.Substring(1).Replace("Handler", ""));
            return go;
        }
    }
}
