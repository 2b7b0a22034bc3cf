// Stand-in for the Unity engine (not Unity): uGUI components as plain values and events. Graphics are hit by
// their RectTransform's rect in screen space (Screen Space - Overlay canvases); nothing is drawn; layout groups place
// their children.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>With a camera (world space canvas), the screen point is taken on the rect's plane through that camera.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint);
            // This stub always reports a hit. Unity returns false when the screen ray through the
            // camera misses the rect's plane.
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        /// <summary>
        /// When no material is set, this stub creates a new shaderless Material and keeps it in the
        /// field. Unity returns the shared default UI material and leaves the field unset.
        /// </summary>
        public virtual Material material { get => m_Material ??= new Material((Shader)null); set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type;
        public float pixelsPerUnitMultiplier = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public virtual bool IsInteractable() => m_Interactable && GetComponentsInParent().All(g => g.interactable);
        IEnumerable<CanvasGroup> GetComponentsInParent() { for (Transform t = transform; t != null; t = t.parent) { var g = t.GetComponent<CanvasGroup>(); if (g != null) yield return g; } }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        /// <summary>
        /// This stub does nothing on press. On a left press, Unity's Selectable selects its object
        /// in the EventSystem, if it is interactable and navigable, and updates its transition
        /// state.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;
        /// <summary>
        /// Here any mouse button flips the toggle. Unity's Toggle reacts to the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    /// <summary>Moves its content up and down by the wheel and the drag, kept within its viewport (its own rect when none is set;
    /// the content's parent, else nothing moves) as an elastic ScrollRect settles: from its top at the viewport's top to its last
    /// active child's bottom (and its layout's bottom padding) at the viewport's bottom.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public float scrollSensitivity = 1f;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) => Move(eventData.delta.y);
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) => Move(-data.scrollDelta.y * scrollSensitivity);

        void Move(float dy)
        {
            RectTransform view = viewport != null ? viewport : (RectTransform)transform;
            if (content == null || content.parent != view) return;
            Rect area = content.rect;
            float height = area.height, bottom = content.GetComponent<LayoutGroup>() is LayoutGroup group ? group.padding.bottom : 0;
            foreach (RectTransform child in content.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf))
                height = Math.Max(height, area.yMax - child.anchoredPosition.y - child.rect.yMin + bottom);
            float top = view.rect.yMax - area.yMax, y = content.anchoredPosition.y + dy;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, Math.Clamp(y, top, Math.Max(top, top + height - view.rect.height)));
        }
    }

    /// <summary>Clips its children to its rect: the raycaster hits none of their graphics outside it.</summary>
    public class RectMask2D : UIBehaviour { }

    public class Outline : UIBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }

    /// <summary>Places its active children from its upper left corner, inside the padding, each at its own size (Unity's
    /// upper left alignment, no child control or expand); the engine lays out the active groups each frame.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        internal abstract void SetLayout();

        protected List<RectTransform> Children() => transform.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToList();

        /// <summary>The child's upper left corner at (x, y) from the group's, inside the padding (y downwards).</summary>
        protected void Place(RectTransform child, float x, float y)
        {
            Rect area = ((RectTransform)transform).rect;
            Vector2 at = new Vector2(area.xMin + padding.left + x + child.pivot.x * child.sizeDelta.x, area.yMax - padding.top - y - (1 - child.pivot.y) * child.sizeDelta.y);
            if (child.anchoredPosition != at) child.anchoredPosition = at;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void SetLayout()
        {
            float x = 0;
            foreach (RectTransform child in Children()) { Place(child, x, 0); x += child.sizeDelta.x + spacing; }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void SetLayout()
        {
            float y = 0;
            foreach (RectTransform child in Children()) { Place(child, 0, y); y += child.sizeDelta.y + spacing; }
        }
    }

    /// <summary>Rows of cells of cellSize (the children take that size), as many columns as the width holds.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;

        internal override void SetLayout()
        {
            List<RectTransform> children = Children();
            float width = ((RectTransform)transform).rect.width - padding.left - padding.right;
            int columns = Math.Max(1, (int)((width + spacing.x) / (cellSize.x + spacing.x)));
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].sizeDelta != cellSize) children[i].sizeDelta = cellSize;
                Place(children[i], i % columns * (cellSize.x + spacing.x), i / columns * (cellSize.y + spacing.y));
            }
        }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio = 1f;
    }

    /// <summary>Hits the active Graphics with raycastTarget under its canvas whose screen rect holds the point (and the rect of
    /// each RectMask2D above them), sorted by the order of their nearest canvas (a dropdown's list has its own).</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>None for a screen space overlay canvas; a world space canvas is seen through its camera (else the main one).</summary>
        public override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera cam = eventCamera;
            int depth = 0;
            foreach (Graphic g in GetComponentsInChildren<Graphic>())
            {
                depth++;
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.rectTransform == null) continue;
                if (!Blocks(g, eventData.position, cam)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = depth, sortingOrder = g.canvas.sortingOrder,
                    screenPosition = eventData.position, worldPosition = eventData.position
                });
            }
        }

        /// <summary>False under a CanvasGroup that blocks no raycasts, or a RectMask2D whose rect doesn't hold the point.</summary>
        static bool Blocks(Graphic g, Vector2 point, Camera cam)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                var cg = t.GetComponent<CanvasGroup>();
                if (cg != null && !cg.blocksRaycasts) return false;
                if (t.GetComponent<RectMask2D>() != null && !RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, point, cam)) return false;
            }
            return true;
        }
    }
}
