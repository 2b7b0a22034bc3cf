/*
 * Shows or hides the right panel by toggling its own GameObject.
 */
using UnityEngine;

public class RightPanelManager : MonoBehaviour
{
    public void ShowPanel()
    {
        gameObject.SetActive(true);
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
}
