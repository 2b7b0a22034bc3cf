using System;
using UnityEngine;

/// <summary>
/// Confirm dialog : the action given with SetInfo is done on confirm only
/// </summary>
public class DeleteManager : MonoBehaviour
{
    private string idToDelete;
    private Action<string> onConfirm;

    public void SetInfo(string id, Action<string> confirmAction)
    {
        idToDelete = id;
        onConfirm = confirmAction;
    }

    public void ShowPanel()
    {
        gameObject.SetActive(true);
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    public void Confirm()
    {
        HidePanel();
        onConfirm?.Invoke(idToDelete);
    }
}
