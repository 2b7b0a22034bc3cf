/*
 * Grows a list-view note element's height to fit its text, once on Start and again whenever
 * ResizeNote is called.
 */
using TMPro;
using UnityEngine;

public class ResizeUiNote : MonoBehaviour
{

    public TextMeshProUGUI noteTMP, creatorNameTMP;
    private RectTransform m_RectTransform;

    void Start()
    {
        ResizeNote();
    }

    public RectTransform rectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = GetComponent<RectTransform>();
            }

            return m_RectTransform;
        }
    }

    public void ResizeNote()
    {
        // The height changes only when the text's preferred height exceeds its rect; it then
        // becomes that height plus the creator name's preferred height.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x,
            noteTMP.preferredHeight > noteTMP.rectTransform.rect.height ? noteTMP.preferredHeight + creatorNameTMP.preferredHeight : rectTransform.sizeDelta.y);
    }
}
