/*
 * Shows the waiting-room panel on join. On leave it sends the server a waiting room leaved message
 * with the current brainstorm code and entity id, without hiding the panel itself.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class WaitingRoomManager : MonoBehaviour
{
    public WS_Client wsClient;
    public GameObject waitingRoom;

    public void JoinWaitingRoom(string roomCode)
    {
        waitingRoom.SetActive(true);
    }

    public void LeaveWaitingRoom()
    {
        JObject jsonObject = new JObject();
        jsonObject["code"] = wsClient.lobbyManager.actualBrainstormProperties.code;
        jsonObject["idEntity"] = wsClient.gameManager.entityID;

        DataEmit data = new DataEmit { action = "waiting room leaved", properties = jsonObject.ToString() };
        wsClient.SendData(JsonUtility.ToJson(data));
    }
}
