// Stand-in for TextMesh Pro (not TextMesh Pro): texts with their values and an estimated size, the input field
// (text, its label ending in a zero-width space as in TMP, caret and selection, select/change/end-edit events) and the dropdown (options, value, change event).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] Vector4 m_margin;
        /// <summary>
        /// fontMaterial is the same object as material in this stub, whereas TextMesh Pro hands out
        /// a per-object instance of the font material.
        /// </summary>
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public float fontSize = 36f;
        public Vector4 margin { get => m_margin; set => m_margin = value; }
        public Material fontMaterial { get => material; set => material = value; }

        /// <summary>An estimate: half the font size per visible character (rich text tags left out), plus the margins.</summary>
        public float preferredWidth => PlainText.Length * fontSize * 0.5f + m_margin.x + m_margin.z;
        /// <summary>
        /// preferredHeight is an estimate here: 1.2 times the font size per line, counted by
        /// newlines, plus the top and bottom margins; TextMesh Pro measures the laid-out glyphs
        /// instead.
        /// </summary>
        public float preferredHeight => (PlainText.Count(c => c == '\n') + 1) * fontSize * 1.2f + m_margin.y + m_margin.w;
        string PlainText => System.Text.RegularExpressions.Regex.Replace(m_text ?? "", "<[^>]*>", "");
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>TextMesh Pro's world-space text (a renderer in Unity); here a text component like the UI one.</summary>
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public TMP_Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent(), onDeselect = new SelectionEvent();
        int caret, anchor, focus;
        bool focused;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value + "\u200B";
                caret = anchor = focus = Math.Min(caret, value.Length);
                onValueChanged.Invoke(m_Text);
            }
        }

        public int caretPosition { get => caret; set => caret = anchor = focus = Math.Clamp(value, 0, m_Text.Length); }
        public int selectionAnchorPosition { get => anchor; set => anchor = Math.Clamp(value, 0, m_Text.Length); }
        public int selectionFocusPosition { get => focus; set { focus = Math.Clamp(value, 0, m_Text.Length); caret = focus; } }

        public void ActivateInputField() { if (!focused) { focused = true; caretPosition = m_Text.Length; } }
        /// <summary>
        /// The clearSelection argument is ignored in this stub, so the caret and selection stay
        /// where they were.
        /// </summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            ActivateInputField();
            onSelect.Invoke(m_Text);
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            onDeselect.Invoke(m_Text);
        }
        /// <summary>
        /// The empty body means a click does nothing in this stub; the field gains focus only
        /// through OnSelect or ActivateInputField.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }

        /// <summary>Host: the user types a text into the field (as the keyboard would), then leaves it.</summary>
        public void Type(string value)
        {
            if (!interactable) return;
            OnSelect(null);
            text = value;
            caretPosition = m_Text.Length;
            DeactivateInputField();
        }
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public TMP_Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public int value
        {
            get => m_Value;
            set
            {
                value = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
                if (m_Value == value) return;
                m_Value = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }
        public void AddOptions(List<string> o) { m_Options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : ""; }
        /// <summary>As Unity's: a click opens "Dropdown List", a toggle per option named "Item i: text"; a click on one picks it.
        /// The list lies under the dropdown (moved up to stay on the screen), over the rest (its canvas sorted first); an item is the
        /// dropdown's size.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }
        public void Show()
        {
            if (transform.Find("Dropdown List") != null) return;
            Vector2 size = ((RectTransform)transform).sizeDelta;
            var list = new GameObject("Dropdown List", typeof(RectTransform), typeof(Canvas), typeof(VerticalLayoutGroup));
            list.transform.SetParent(transform, false);
            list.GetComponent<Canvas>().sortingOrder = 30000;
            var area = (RectTransform)list.transform;
            area.sizeDelta = new Vector2(size.x, size.y * m_Options.Count);
            area.anchoredPosition = new Vector2(0, -(size.y + area.sizeDelta.y) / 2);
            float bottom = area.TransformPoint(area.rect.min).y;
            if (GetComponentInParent<Canvas>().renderMode == RenderMode.ScreenSpaceOverlay && bottom < 0) area.anchoredPosition -= new Vector2(0, bottom / area.lossyScale.y);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + m_Options[i].text, typeof(RectTransform), typeof(Image));
                item.transform.SetParent(list.transform, false);
                ((RectTransform)item.transform).sizeDelta = size;
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                toggle.onValueChanged.AddListener(_ => { value = index; Hide(); });
            }
        }
        public void Hide() { if (transform.Find("Dropdown List") is Transform list) Destroy(list.gameObject); }
    }
}
