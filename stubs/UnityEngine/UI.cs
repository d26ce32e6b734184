// Stand-in for Unity's uGUI: RectTransform layout, Canvas (Screen Space Overlay: UI world positions are screen pixels), RectTransformUtility, and UnityEngine.UI graphics, Button, InputField, ScrollRect, GraphicRaycaster, layout. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public RenderMode renderMode { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
        public bool isRootCanvas => Nearest(transform.parent) == null;
        internal static Canvas Nearest(Transform t)
        {
            for (; t != null; t = t.parent) if (t.gameObject.GetComponent<Canvas>() is Canvas c) return c;
            return null;
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100, 100);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Mul(m_SizeDelta, m_Pivot);
            set { var d = value - offsetMin; m_SizeDelta -= d; m_AnchoredPosition += Mul(d, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Mul(m_SizeDelta, Vector2.one - m_Pivot);
            set { var d = value - offsetMax; m_SizeDelta += d; m_AnchoredPosition += Mul(d, m_Pivot); }
        }
        static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        // A root Screen Space canvas spans the screen, its pivot at the matching screen point.
        bool ScreenRoot => gameObject.GetComponent<Canvas>() is Canvas c && c.renderMode != RenderMode.WorldSpace && c.isRootCanvas;
        static Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);
        Rect ParentRect => parent is RectTransform p ? p.rect : default;

        public Rect rect
        {
            get
            {
                var s = ScreenRoot ? ScreenSize : Mul(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }

        // Where anchoredPosition is measured from: the anchors (lerped by pivot) in the parent's rect, relative to the parent's pivot.
        Vector2 AnchorPoint
        {
            get
            {
                var r = ParentRect;
                var a = m_AnchorMin + Mul(m_AnchorMax - m_AnchorMin, m_Pivot);
                return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (ScreenRoot)
                {
                    Vector3 w = Mul(ScreenSize, m_Pivot);
                    return parent == null ? w : parent.InverseTransformPoint(w);
                }
                var p = AnchorPoint + m_AnchoredPosition;
                return new Vector3(p.x, p.y, base.localPosition.z);
            }
            set
            {
                base.localPosition = value;
                if (!ScreenRoot) m_AnchoredPosition = (Vector2)value - AnchorPoint;
            }
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        // Stand-in only: the rect on screen in pixels (bounds of the world corners; overlay UI world space is screen space).
        public Rect ScreenRect()
        {
            var c = new Vector3[4];
            GetWorldCorners(c);
            float x0 = c.Min(v => v.x), y0 = c.Min(v => v.y);
            return new Rect(x0, y0, c.Max(v => v.x) - x0, c.Max(v => v.y) - y0);
        }
    }

    public static class RectTransformUtility
    {
        // Overlay canvases: the screen point itself, on the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // The camera argument is ignored and the point is kept at the rect's z. Unity instead
            // intersects a ray through the screen point with the rect's plane and can return
            // false, so the two agree only for a null camera and a rect facing the screen.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        /// <summary>
        /// A missing RectTransform is added here on first read; in Unity a Graphic requires a
        /// RectTransform on its object, and this getter only looks it up.
        /// </summary>
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
        public Canvas canvas => Canvas.Nearest(transform);
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }

    // Clips raycasts to its RectTransform (Mask needs a Graphic beside it in Unity; here either one clips).
    public class Mask : UIBehaviour { }
    public class RectMask2D : UIBehaviour { }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        /// <summary>
        /// Only the object's own flag counts here, unlike Unity, where an enclosing CanvasGroup
        /// with interactable off also makes the Selectable non-interactable.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, unlike Unity's Button, which ignores clicks other
            // than the left button; the active and interactable check matches Unity.
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text
        {
            get => m_Text;
            // Setting the text raises no event here, unlike Unity's InputField, which invokes
            // onValueChanged when its text changes.
            set => m_Text = value ?? "";
        }
        // Stand-in only (host): the user selects the field and types text into it.
        public void Type(string text)
        {
            EventSystem.current?.SetSelectedGameObject(gameObject);
            this.text = text;
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }

        // 0: content's left (bottom) edge at the view's; 1: its right (top) edge at the view's.
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }

        bool Extent(int axis, out float contentMin, out float viewMin, out float hidden)
        {
            contentMin = viewMin = hidden = 0;
            if (m_Content == null) return false;
            Rect c = m_Content.ScreenRect(), v = ((RectTransform)transform).ScreenRect();
            contentMin = axis == 0 ? c.xMin : c.yMin;
            viewMin = axis == 0 ? v.xMin : v.yMin;
            hidden = axis == 0 ? c.width - v.width : c.height - v.height;
            return true;
        }
        float GetNormalized(int axis)
        {
            if (!Extent(axis, out var cMin, out var vMin, out var hidden)) return 0;
            return Mathf.Abs(hidden) < 1e-3f ? (vMin > cMin ? 1 : 0) : (vMin - cMin) / hidden;
        }
        void SetNormalized(int axis, float value)
        {
            if (!Extent(axis, out var cMin, out var vMin, out var hidden)) return;
            float d = vMin - value * hidden - cMin;
            m_Content.position += axis == 0 ? new Vector3(d, 0, 0) : new Vector3(0, d, 0);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        // The content follows the finger, kept within the view (no elastic overshoot, no inertia).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            for (int a = 0; a < 2; a++)
                if ((a == 0 ? m_Horizontal : m_Vertical) && Extent(a, out var cMin, out var vMin, out var hidden) && hidden > 0)
                    SetNormalized(a, Mathf.Clamp01((vMin - cMin - (a == 0 ? eventData.delta.x : eventData.delta.y)) / hidden));
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        // Graphics of this canvas under the point, topmost (drawn last) first.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            var hits = new List<RaycastResult>();
            int depth = 0;
            foreach (var g in canvas.GetComponentsInChildren<Graphic>())
            {
                depth++;
                if (g.isActiveAndEnabled && g.raycastTarget && g.canvas == canvas && Inside(g.rectTransform, eventData.position))
                    hits.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = depth, sortingOrder = canvas.sortingOrder, screenPosition = eventData.position });
            }
            resultAppendList.AddRange(hits.OrderByDescending(h => h.depth));
        }

        static bool Inside(RectTransform rt, Vector2 p)
        {
            if (!rt.ScreenRect().Contains(p)) return false;
            for (var t = rt.parent; t != null; t = t.parent)
                if (t is RectTransform r && t.gameObject.components.Any(c => (c is Mask || c is RectMask2D) && ((Behaviour)c).enabled) && !r.ScreenRect().Contains(p)) return false;
            return true;
        }
    }

    // Lays out its active children left to right from its top-left corner (each keeps its size), after LateUpdate each frame.
    public class HorizontalLayoutGroup : UIBehaviour
    {
        [SerializeField] float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Engine.LateTick += () => { foreach (var g in Engine.All<HorizontalLayoutGroup>().ToList()) g.Layout(); };

        void Layout()
        {
            if (!(transform is RectTransform rt)) return;
            float x = 0;
            for (int i = 0; i < rt.childCount; i++)
            {
                if (!(rt.GetChild(i) is RectTransform c) || !c.gameObject.activeSelf) continue;
                var s = c.rect.size;
                c.anchorMin = c.anchorMax = new Vector2(0, 1);
                c.sizeDelta = s;
                c.anchoredPosition = new Vector2(x + c.pivot.x * s.x, -(1 - c.pivot.y) * s.y);
                x += s.x + m_Spacing;
            }
            if (GetComponent<ContentSizeFitter>() is ContentSizeFitter f && f.enabled && f.horizontalFit == ContentSizeFitter.FitMode.PreferredSize)
            {
                float width = Math.Max(0, x - m_Spacing), parentWidth = rt.parent is RectTransform p ? p.rect.width : 0;
                rt.sizeDelta = new Vector2(width - parentWidth * (rt.anchorMax.x - rt.anchorMin.x), rt.sizeDelta.y);
            }
        }
    }

    // With a HorizontalLayoutGroup: PreferredSize makes the width fit the laid-out children.
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] FitMode m_HorizontalFit;
        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
    }
}
