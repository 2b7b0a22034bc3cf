/*
 * Reparents its object under the inspector-set parent at start, then hides it until reactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BrainstormOption : MonoBehaviour
{
    public Transform parent;

    private void Start()
    {
        this.gameObject.transform.SetParent(parent);
        HidePanel();
    }


    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
}
