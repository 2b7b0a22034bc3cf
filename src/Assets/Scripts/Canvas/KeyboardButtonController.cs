using TMPro;
using UnityEngine;

/// <summary>
/// A key of the on-screen keyboard : types its character (or the special character chosen on it) in the open field
/// </summary>
public class KeyboardButtonController : MonoBehaviour
{
    public TextMeshProUGUI containerText;
    public string specialChar = "";

    public void AddLetter()
    {
        GameManager gameManager = FindFirstObjectByType<GameManager>();
        if (!gameManager.keyboardManager.inputField) return;

        string letter = specialChar != "" ? specialChar : containerText.text;
        specialChar = "";
        gameManager.emojiDetector.CheckInputField(gameManager.keyboardManager.inputField, letter);
    }

    public void DeleteLetter()
    {
        GameManager gameManager = FindFirstObjectByType<GameManager>();
        if (!gameManager.keyboardManager.inputField) return;

        gameManager.emojiDetector.DeleteCharInString(gameManager.keyboardManager.inputField);
    }
}
