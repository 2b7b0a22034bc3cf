using UnityEngine;
using UnityEngine.EventSystems;

namespace tools
{
    /// <summary>
    /// A comment under the pointer passes the scroll to the comments list
    /// </summary>
    public class HoverPassTrough : MonoBehaviour, IScrollHandler
    {
        private ScrollRectEx scrollRect;

        public void SetScrollRect(ScrollRectEx newScrollRect)
        {
            scrollRect = newScrollRect;
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (scrollRect) scrollRect.OnScroll(eventData);
        }
    }
}
