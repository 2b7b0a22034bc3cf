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
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Midline = 4610, Justified = 520 }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }

    public class TMP_FontAsset : ScriptableObject { }
    public class TMP_SpriteAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] Vector4 m_margin;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public float fontSize = 36f;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping = true, richText = true, enableAutoSizing;
        public TextOverflowModes overflowMode;
        public int maxVisibleCharacters = 99999;
        public TMP_FontAsset font;
        public Vector4 margin { get => m_margin; set => m_margin = value; }
        public Material fontMaterial { get => material; set => material = value; }
        public Material fontSharedMaterial { get => material; set => material = value; }

        /// <summary>An estimate: half the font size per visible character (rich text tags left out), plus the margins.</summary>
        public float preferredWidth => PlainText.Length * fontSize * 0.5f + m_margin.x + m_margin.z;
        public float preferredHeight => (PlainText.Count(c => c == '\n') + 1) * fontSize * 1.2f + m_margin.y + m_margin.w;
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(string t) { string old = m_text; m_text = t ?? ""; var v = GetPreferredValues(); m_text = old; return v; }
        string PlainText => System.Text.RegularExpressions.Regex.Replace(m_text ?? "", "<[^>]*>", "");
        public bool isTextOverflowing => rectTransform != null && preferredWidth > rectTransform.rect.width;
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>TextMesh Pro's world-space text (a renderer in Unity); here a text component like the UI one.</summary>
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder;
    }

    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [SerializeField] string m_Text = "";
        public TMP_Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public bool readOnly, shouldHideMobileInput, onFocusSelectAll = true, resetOnDeActivation = true, richText = true;
        public LineType lineType;
        public ContentType contentType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent(), onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent(), onDeselect = new SelectionEvent();
        int caret, anchor, focus;
        bool focused;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value + "\u200B";
                caret = anchor = focus = Math.Min(caret, value.Length);
                onValueChanged.Invoke(m_Text);
            }
        }
        public void SetTextWithoutNotify(string value) { m_Text = value ?? ""; if (textComponent != null) textComponent.text = m_Text + "\u200B"; }

        public int caretPosition { get => caret; set => caret = anchor = focus = Math.Clamp(value, 0, m_Text.Length); }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public int selectionAnchorPosition { get => anchor; set => anchor = Math.Clamp(value, 0, m_Text.Length); }
        public int selectionFocusPosition { get => focus; set { focus = Math.Clamp(value, 0, m_Text.Length); caret = focus; } }
        public int selectionStringAnchorPosition { get => selectionAnchorPosition; set => selectionAnchorPosition = value; }
        public int selectionStringFocusPosition { get => selectionFocusPosition; set => selectionFocusPosition = value; }
        public bool isFocused => focused;

        public void ActivateInputField() { if (!focused) { focused = true; caretPosition = m_Text.Length; } }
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
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnSubmit(BaseEventData eventData) { onSubmit.Invoke(m_Text); DeactivateInputField(); }

        /// <summary>Host: the user types a text into the field (as the keyboard would), then leaves it.</summary>
        public void Type(string value)
        {
            if (!interactable || readOnly) return;
            OnSelect(null);
            text = value;
            caretPosition = m_Text.Length;
            DeactivateInputField();
        }
    }

    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public TMP_Text captionText;
        public Image captionImage;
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
        public void SetValueWithoutNotify(int input) { m_Value = input; RefreshShownValue(); }
        public void AddOptions(List<string> o) { m_Options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> o) { m_Options.AddRange(o); RefreshShownValue(); }
        public void AddOptions(List<Sprite> o) { m_Options.AddRange(o.Select(s => new OptionData(null, s))); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : ""; }
        /// <summary>As Unity's: a click opens "Dropdown List", a toggle per option named "Item i: text"; a click on one picks it.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }
        public void Show()
        {
            if (transform.Find("Dropdown List") != null) return;
            var list = new GameObject("Dropdown List", typeof(RectTransform));
            list.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + m_Options[i].text, typeof(RectTransform));
                item.transform.SetParent(list.transform, false);
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                toggle.onValueChanged.AddListener(_ => { value = index; Hide(); });
            }
        }
        public void Hide() { if (transform.Find("Dropdown List") is Transform list) Destroy(list.gameObject); }
    }
}
