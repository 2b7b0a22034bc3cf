using TMPro;
using UnityEngine;

/// <summary>
/// The on-screen keyboard, opened on the selected input field
/// </summary>
public class KeyboardManager : MonoBehaviour
{
    public TMP_InputField inputField;
    [SerializeField] private GameObject keyboard;

    public void OpenKeyboard(TMP_InputField newInputField)
    {
        inputField = newInputField;
        keyboard.SetActive(true);
    }

    public void CloseKeyboard()
    {
        keyboard.SetActive(false);
        inputField = null;
    }
}
