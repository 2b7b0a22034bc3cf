/*
 * Makes the confirm button interactable only while the input field holds text, and colours its
 * label for the current theme. The text is forwarded to NewNoteSystemManager.NewText. When a
 * NoteEffect is assigned, enabling the button starts its hint animation and disabling stops it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ConfirmBtnManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI confirmTextBtn;
    [SerializeField] private Button confirmBtn;
    [SerializeField] private TMP_InputField confirmInputField;
    [SerializeField] private Color enabledDarkColor;
    [SerializeField] private Color enabledLightColor;
    [SerializeField] private Color disabledDarkColor;
    [SerializeField] private Color disabledLightColor;
    [SerializeField] private NewNoteSystemManager noteSystemManager;
    [SerializeField] private NoteEffect noteEffect;

    void Start()
    {
        checkInputField();
    }

    private void EnableBtn()
    {
        Color currentColor = PlayerPrefs.GetInt("Mode") == 0 ? enabledDarkColor : enabledLightColor;
        confirmTextBtn.color = currentColor;
        if(noteEffect != null)
        {
            // The hint only starts when the button goes from non-interactable to interactable, so
            // an already enabled button does not restart it.
            if(!confirmBtn.interactable)
            {
                noteEffect.enabled = true;
                noteEffect.PlayVisualSign();
            }
        }
        confirmBtn.interactable = true;
    }

    private void DisableBtn()
    {
         Color currentColor = PlayerPrefs.GetInt("Mode") == 0 ? disabledDarkColor : disabledLightColor;
        confirmTextBtn.color = currentColor;
        confirmBtn.interactable = false;
        if(noteEffect != null)
        {
            noteEffect.StopVisualSign();
            noteEffect.enabled = false;
        }
    }

    /// <summary>
    /// Called once in Start to set the initial state. Empty text disables the button on every call.
    /// </summary>
    public void checkInputField()
    {
        if(confirmInputField.text.Length > 0) 
        {
            // EnableBtn is reached only when the button is not yet interactable, so its own
            // interactable check always passes from this path.
            if(!confirmBtn.interactable)
                EnableBtn();
            // Non-empty text is forwarded only while this object is active. Empty text is
            // forwarded regardless, so clearing the field always reaches the manager.
            if(noteSystemManager && gameObject.activeSelf)
                noteSystemManager.NewText(confirmInputField.text);
        } else 
        {
            DisableBtn();
            if(noteSystemManager)
                noteSystemManager.NewText(confirmInputField.text);
        } 
    }
}
