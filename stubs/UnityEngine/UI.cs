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
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public RectTransform content;
        public float scrollSensitivity = 1f;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { if (content != null) content.anchoredPosition += new Vector2(0, -data.scrollDelta.y * scrollSensitivity); }
    }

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

    /// <summary>Hits the active Graphics with raycastTarget under its canvas whose screen rect holds the point, sorted by the
    /// order of their nearest canvas (a dropdown's list has its own).</summary>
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
                if (!Blocks(g)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = depth, sortingOrder = g.canvas.sortingOrder,
                    screenPosition = eventData.position, worldPosition = eventData.position
                });
            }
        }

        static bool Blocks(Graphic g)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                var cg = t.GetComponent<CanvasGroup>();
                if (cg != null && !cg.blocksRaycasts) return false;
            }
            return true;
        }
    }
}
