// Stand-in for the Unity engine (not Unity): the EventSystem and its pointer input module. Each frame it raycasts
// the UI under Input.mousePosition and sends enter/exit, down/up/click, begin/drag/end and scroll handlers up the
// hierarchy, as Unity's StandaloneInputModule does (a drag starts once the pointer leaves the press point; a drag of
// another object than the pressed one cancels its click). The legacy OnMouseDown/Drag/Up messages go to the 2-D
// collider under the mouse (SendMouseEvents).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Update on the current EventSystem raycasts once per frame, then drives HandleHover, Press,
    /// the drag step and Release in that order, all delivering handlers through ExecuteEvents; one
    /// PointerEventData, kept in the pointer field, carries hover, press and drag state between
    /// frames, and only the current EventSystem runs the loop.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        protected readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position, delta, pressPosition, scrollDelta;
        public InputButton button;
        public int clickCount, pointerId = -1;
        public bool dragging, eligibleForClick;
        public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
        public GameObject pointerEnter, pointerPress, pointerDrag, rawPointerPress;
        public List<GameObject> hovered = new List<GameObject>();
        public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public int depth, sortingOrder;
        public Vector2 screenPosition;
        public Vector3 worldPosition;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public virtual Camera eventCamera => null;
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>
    /// Unlike Unity's EventTrigger, this one implements no IScrollHandler or drop handler, so
    /// Scroll and Drop entries in triggers never fire here.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, ISelectHandler, IDeselectHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data) { foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback?.Invoke(data); }
        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);
        public virtual void OnDeselect(BaseEventData eventData) => Execute(EventTriggerType.Deselect, eventData);
    }

    public static class ExecuteEvents
    {
        /// <summary>Sends to the first object from go upwards that handles T; returns it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject go, BaseEventData data, Action<T, BaseEventData> functor) where T : IEventSystemHandler
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, data, functor)) return t.gameObject;
            return null;
        }
        public static bool Execute<T>(GameObject go, BaseEventData data, Action<T, BaseEventData> functor) where T : IEventSystemHandler
        {
            var handlers = go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
            foreach (T h in handlers)
            {
                try { functor(h, data); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Length > 0;
        }
        /// <summary>
        /// This counts disabled components too, unlike Unity, which only reports an object whose
        /// handler is active and enabled.
        /// </summary>
        public static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Length > 0) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject selected;
        PointerEventData pointer;
        GameObject mouseDownObject;

        public bool alreadySelecting { get; private set; }

        protected virtual void OnEnable() { if (current == null || !current.isActiveAndEnabled) current = this; }
        protected virtual void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject go, BaseEventData data)
        {
            // Unity logs an error on a selection made while another is in progress; this stub
            // returns silently.
            if (alreadySelecting || go == selected) return;
            alreadySelecting = true;
            try
            {
                if (selected != null) ExecuteEvents.Execute<IDeselectHandler>(selected, data, (h, d) => h.OnDeselect(d));
                selected = go;
                if (go != null) ExecuteEvents.Execute<ISelectHandler>(go, data, (h, d) => h.OnSelect(d));
            }
            finally { alreadySelecting = false; }
        }

        /// <summary>The UI under the pointer, topmost first, from every GraphicRaycaster.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in FindObjectsOfType<BaseRaycaster>()) r.Raycast(eventData, raycastResults);
            // Results are ordered by sortingOrder, then depth, both descending; Unity's comparer
            // also weighs raycaster priority, camera depth, sorting layer and distance.
            raycastResults.Sort((a, b) => b.sortingOrder != a.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        /// <summary>
        /// The pointerId is ignored and a fresh raycast is made at the mouse, whereas Unity asks
        /// the input module whether that pointer's last event had a pointerEnter.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        #region Input module
        protected virtual void Update()
        {
            if (current != this) return;
            pointer ??= new PointerEventData(this);
            Vector2 pos = Input.mousePosition;
            pointer.delta = pos - pointer.position;
            pointer.position = pos;
            var results = new List<RaycastResult>();
            RaycastAll(pointer, results);
            RaycastResult top = results.FirstOrDefault();
            pointer.pointerCurrentRaycast = top;
            HandleHover(top.gameObject);

            if (Input.mouseScrollDelta != Vector2.zero)
            {
                pointer.scrollDelta = Input.mouseScrollDelta;
                ExecuteEvents.ExecuteHierarchy<IScrollHandler>(top.gameObject, pointer, (h, d) => h.OnScroll((PointerEventData)d));
            }
            // Only the left button is handled; Unity's module also processes right and middle
            // presses.
            if (Input.GetMouseButtonDown(0)) Press(top);
            // Any movement off the press point starts a drag, whereas Unity waits until the
            // pointer passes pixelDragThreshold; this stub also never sends
            // InitializePotentialDrag.
            if (pointer.pointerDrag != null && Input.GetMouseButton(0) && pointer.delta != Vector2.zero && (pointer.dragging || pointer.position != pointer.pressPosition))
            {
                if (!pointer.dragging)
                {
                    pointer.dragging = true;
                    if (pointer.pointerPress != pointer.pointerDrag)
                    {
                        if (pointer.pointerPress != null) ExecuteEvents.Execute<IPointerUpHandler>(pointer.pointerPress, pointer, (h, d) => h.OnPointerUp((PointerEventData)d));
                        pointer.eligibleForClick = false;
                        pointer.pointerPress = null;
                    }
                    ExecuteEvents.Execute<IBeginDragHandler>(pointer.pointerDrag, pointer, (h, d) => h.OnBeginDrag((PointerEventData)d));
                }
                ExecuteEvents.Execute<IDragHandler>(pointer.pointerDrag, pointer, (h, d) => h.OnDrag((PointerEventData)d));
            }
            if (Input.GetMouseButtonUp(0)) Release(top);
        }

        void HandleHover(GameObject target)
        {
            if (target == pointer.pointerEnter) return;
            var now = new List<GameObject>();
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (GameObject g in pointer.hovered.ToArray())
                if (g != null && !now.Contains(g)) ExecuteEvents.Execute<IPointerExitHandler>(g, pointer, (h, d) => h.OnPointerExit((PointerEventData)d));
            var old = pointer.hovered;
            pointer.pointerEnter = target;
            pointer.hovered = now;
            foreach (GameObject g in now.AsEnumerable().Reverse())
                if (!old.Contains(g)) ExecuteEvents.Execute<IPointerEnterHandler>(g, pointer, (h, d) => h.OnPointerEnter((PointerEventData)d));
        }

        void Press(RaycastResult top)
        {
            GameObject go = top.gameObject;
            pointer.pressPosition = pointer.position;
            pointer.pointerPressRaycast = top;
            pointer.eligibleForClick = true;
            pointer.dragging = false;
            pointer.rawPointerPress = go;
            GameObject press = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(go, pointer, (h, d) => h.OnPointerDown((PointerEventData)d));
            pointer.pointerPress = press ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            GameObject selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
            if (selectable != selected) SetSelectedGameObject(selectable, pointer);
        }

        void Release(RaycastResult top)
        {
            GameObject go = top.gameObject;
            if (pointer.pointerPress != null) ExecuteEvents.Execute<IPointerUpHandler>(pointer.pointerPress, pointer, (h, d) => h.OnPointerUp((PointerEventData)d));
            GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (click != null && click == pointer.pointerPress && pointer.eligibleForClick)
            {
                // Here clickCount only grows, whereas Unity resets it to 1 unless the new press
                // lands on the same object within 0.3 seconds.
                pointer.clickCount++;
                ExecuteEvents.Execute<IPointerClickHandler>(click, pointer, (h, d) => h.OnPointerClick((PointerEventData)d));
            }
            if (pointer.pointerDrag != null && pointer.dragging) ExecuteEvents.Execute<IEndDragHandler>(pointer.pointerDrag, pointer, (h, d) => h.OnEndDrag((PointerEventData)d));
            pointer.pointerPress = null; pointer.pointerDrag = null; pointer.dragging = false;
        }

        #endregion
    }
}
