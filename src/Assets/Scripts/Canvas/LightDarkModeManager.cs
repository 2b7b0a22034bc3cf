/*
 * Toggles the theme stored in the PlayerPrefs key "Mode" (0 light, 1 dark), logs the change and
 * raises the static OnChangeColorMode event so subscribers recolour.
 */
using UnityEngine;

public class LightDarkModeManager : MonoBehaviour
{
    public delegate void ChangeColorMode();
    public static event ChangeColorMode OnChangeColorMode;
    [SerializeField] private int currentMode;

    // Start is called before the first frame update
    void Start()
    {
        currentMode = PlayerPrefs.GetInt("Mode");
    }

    public void ChangeColor()
    {
        // Any value other than 0 read in Start also flips to 0.
        currentMode = currentMode == 0 ? 1 : 0;
        PlayerPrefs.SetInt("Mode", currentMode);
        string modeString = currentMode == 0 ? "Light" : "Dark";
        UserLogManager.Instance.AddLog("Change LightDarkMode to " + modeString + " !");
        // The event is invoked directly, so at least one subscriber must be registered when this
        // runs.
        OnChangeColorMode();
    }

    public int GetCurrentMode(){
        return currentMode;
    }
}
