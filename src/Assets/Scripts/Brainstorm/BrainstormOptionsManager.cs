/*
 * Drives one shared options panel for whichever brainstorm was last passed to
 * SetBrainstormInfoRef; callers then move, show or reparent the panel. Editing hands the stored
 * properties to the creation panel. Deletion sends the id as text to the delete confirmation
 * panel, whose callback parses it back to an int for the lobby manager's DeleteBrainstormOnBDD.
 */
using System;
using UnityEngine;

public class BrainstormOptionsManager : MonoBehaviour
{
    public GameObject brainstormOptions;

    BrainstormOption brainstormOption;
    public BrainstormInfo brainstormInfo;

    public CreateBrainstormPanel createBrainstormPanel;

    public DeleteManager deleteManager;
    public LobbyManager lobbyManager;

    void Start()
    {
        brainstormOption = brainstormOptions.GetComponent<BrainstormOption>();
    }

    public void SetParent(Transform parent)
    {
        // Relies on Start having cached brainstormOption; false keeps the local position, not the
        // world one, under the new parent.
        brainstormOption.transform.SetParent(parent, false);
    }

    public void SetPositionOptions(Vector3 pos)
    {
        brainstormOptions.transform.position = pos;
    }

    public void SetActiveOptions(bool active)
    {
        brainstormOptions.SetActive(active);
    }

    public void SetBrainstormInfoRef(BrainstormInfo info)
    {
        brainstormInfo = info;
    }

    public void SetBrainstormInfo()
    {
        createBrainstormPanel.SetData(brainstormInfo.properties);
    }

    public void AskDeleteBrainstorm()
    {
        deleteManager.SetInfo(brainstormInfo.properties.idBrainstorm.ToString(), DeleteBrainstorm);
        deleteManager.ShowPanel();
    }

    public void DeleteBrainstorm(string data)
    {
        Debug.Log(data);
        lobbyManager.DeleteBrainstormOnBDD(Int32.Parse(data));
    }
}
