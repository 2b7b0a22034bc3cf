/*
 * Records the current user's answer to an invitation for the brainstorm selected in the lobby
 * manager. Accepting sends invitation state 2 to the server at once. Declining first opens the
 * delete confirmation panel, and that panel's callback then sends state 3. The server replies go
 * to two callbacks: accepting stores the new state and shows the join button, while declining
 * removes the brainstorm's widget from the lobby.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class InvitationManager : MonoBehaviour
{
    public DeleteManager deleteManager;
    public LobbyManager lobbyManager;

    public GameObject btnsObject;
    public GameObject btnJoin;

    /// <summary>
    /// The two button groups are exclusive: the accept/decline buttons show only while invited, and
    /// the join button shows otherwise.
    /// </summary>
    public void SetStateBtn(bool isInvited)
    {
        btnsObject.SetActive(isInvited);
        btnJoin.SetActive(!isInvited);
    }

    public void AcceptInvitation()
    {
        // The buttons are hidden before the request goes out, so they can't be pressed again while
        // it is pending.
        btnsObject.SetActive(false);
        SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>
        {
            { "idBrainstorm", lobbyManager.actualBrainstormProperties.idBrainstorm.ToString() },
            { "idInvState", "2" }
        };

        ApiManager.Instance.SendRequest2("/v1/entity/brainstorms/participants/updateInvState.php", CallbackAccept, argument);
    }

    public void AskDeclineInvitation()
    {
        deleteManager.SetInfo(lobbyManager.actualBrainstormProperties.idBrainstorm.ToString(), DeclineInvitation);
        deleteManager.ShowPanel();
    }

    /// <summary>
    /// The string passed in by the delete panel is not used; the id is read again from the lobby's
    /// selected brainstorm.
    /// </summary>
    public void DeclineInvitation(string data)
    {
        btnsObject.SetActive(false);
        SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>
        {
            { "idBrainstorm", lobbyManager.actualBrainstormProperties.idBrainstorm.ToString() },
            { "idInvState", "3" }
        };
        
        ApiManager.Instance.SendRequest2("/v1/entity/brainstorms/participants/updateInvState.php", CallbackDecline, argument);
    }

    public void CallbackAccept(string message, SerializableDictionary<string, string> argument)
    {
        Debug.Log("Invitation accepted " + message);
        lobbyManager.actualBrainstormProperties.idInvState = 2;
        btnJoin.SetActive(true);
    }

    public void CallbackDecline(string message, SerializableDictionary<string, string> argument)
    {
        Debug.Log("Invitation declined " + message);
        JObject brainstormInfo = new JObject();
        // The id comes from the request arguments rather than the reply, so the widget removed is
        // the one the request was about.
        brainstormInfo["idBrainstorm"] = argument["idBrainstorm"];
        lobbyManager.DeleteBrainstormWidget(brainstormInfo);
    }
}
