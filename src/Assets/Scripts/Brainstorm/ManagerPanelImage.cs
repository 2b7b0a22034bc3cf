/*
 * HidePanel deactivates the GameObject this component is attached to.
 */
using UnityEngine;

public class ManagerPanelImage : MonoBehaviour
{
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
}
