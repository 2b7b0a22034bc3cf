/*
 * Switches a UI element's Image between normal and hover shades, picked for the theme stored in
 * the PlayerPrefs key "Mode" (0 light, otherwise dark). When dangerousUse is set, its text and
 * icon also switch to hoverColor or normalColor.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommentColor : MonoBehaviour
{
    [Header("Classic Use")]
    public Color normalLight;
    public Color normalDark;
    public Color hoverLight;
    public Color hoverDark;
    int currentMode;
    Color nextColor;

    [Header("Dangerous Use")]
    public bool dangerousUse = false;
    public TextMeshProUGUI text;
    public Image icon;
    public Color hoverColor;
    public Color normalColor;

    public void ChangeColorOnHover()
    {
        // The mode is read on every call, so a theme change applies at the next hover without any
        // event.
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? hoverLight : hoverDark;
        gameObject.GetComponent<Image>().color = nextColor;
        
        // text and icon are only touched when dangerousUse is true, so they may be left unassigned
        // otherwise.
        if(!dangerousUse)
            return;
        text.color = hoverColor;
        icon.color = hoverColor;
    }

    public void ChangeColorOnExit()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
        nextColor = currentMode == 0 ? normalLight : normalDark;
        gameObject.GetComponent<Image>().color = nextColor;
        
        if(!dangerousUse)
            return;
        text.color = normalColor;
        icon.color = normalColor;
    }
}
