/*
 * Routes lobby-side server messages by the action string of the decoded DataEmit. Comment events
 * go to the BrainstormCommentsManager. Waiting-room entry and widget create, update and delete go
 * to the inherited lobbyManager. "brainstorm found" loads the platform's brainstorm view scene and
 * stores the room code and user role on the gameManager. Properties come in several shapes: plain
 * text passed on as is, JSON read with JsonUtility, and, for widgets, a JSON string that contains
 * JSON and must be unwrapped twice.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static WaitingRoomManager;

public class WS_LobbyBrainstorm : WS_Client
{
    // SPECIFIC
    public BrainstormCommentsManager brainstormCommentsManager;


    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Receive Server Messages and execute functions depending of the server actions
    /// </summary>
    /// <param name="bytes">the message data</param>
    public override void ReceiveServerMessage(byte[] bytes)
    {
        // An empty frame is dropped without being decoded.
        if (bytes.Length > 0)
        {
            // This object is shared by the cases below that parse properties into an object; it
            // starts empty, so it is never null.
            JObject jsonObject = new JObject();
            var json = System.Text.Encoding.Default.GetString(bytes);
            DataEmit data = JsonUtility.FromJson<DataEmit>(json);

            switch (data.action)
            {
                // Common action scripted on client side
                case "ServerReady":
                    gameManager.CheckToken();
                    break;

                // BRAINSTORM TOOL

                // Receive all comments already made on this brainstorm
                case "comments received":
                    // The comment list payload is handed on as raw text for the manager to parse.
                    brainstormCommentsManager.CommentsReceived(data.properties);
                    break;

                // CHAT ===
                // New comment received
                case "new brainstorm comment":
                    brainstormCommentsManager.CheckNewCommentReceived(JsonUtility.FromJson<BrainstormCommentProperties>(data.properties));
                    break;

                // Update a comment from a user
                case "update brainstorm comment":
                    brainstormCommentsManager.CheckUpdateCommentReceived(JsonUtility.FromJson<BrainstormCommentProperties>(data.properties));
                    break;

                // Receive comment new reaction
                case "new comment reaction":
                    // Newtonsoft reads the reaction list, while JsonUtility reads the same
                    // properties a second time for the comment fields. A missing
                    // reactionListWrapper becomes "{}", which gives a wrapper with default fields.
                    var jsonObj = JObject.Parse(data.properties);
                    var reactionsJson = jsonObj["reactionListWrapper"]?.ToString();
                    ReactionWrapper reactions = JsonConvert.DeserializeObject<ReactionWrapper>(reactionsJson ?? "{}");
                    brainstormCommentsManager.CheckNewReactionReceived(JsonUtility.FromJson<BrainstormCommentProperties>(data.properties), reactions);
                    break;

                // Delete a comment (and all responses)
                case "delete brainstorm comment":
                    // Only the properties text is passed, and the manager decides which comment
                    // and responses to remove.
                    brainstormCommentsManager.CheckCommentToDelete(data.properties);
                    break;


                // WAITING ROOM

                // User is ask to wait before entering brainstorm room
                case "waiting room":
                    // The waiting room is entered through the lobby manager with the raw
                    // properties.
                    lobbyManager.waitingRoomManager.JoinWaitingRoom(data.properties);
                    break;


                // BRAINSTORM WIDGET

                // Brainstorm World infos found
                case "brainstorm found":
                    // With any other platform value no scene loads, but the code and role below
                    // are still set. LoadScene finishes in a later frame, so these assignments run
                    // before the scene changes.
                    if (plateforme == "Mobile")
                    {
                        SceneManager.LoadScene("Brainstorm-View - Mobile");
                    }
                    else if (plateforme == "Desktop")
                    {
                        SceneManager.LoadScene("Brainstorm-View");
                    }
                    Debug.Log(data.properties);
                    // The payload's userRole is 1-based: a value of 1 picks brainstormRoles[0] and
                    // 2 picks brainstormRoles[1].
                    jsonObject = JObject.Parse(data.properties);

                    // Set Room code
                    gameManager.room.code = jsonObject["code"]?.ToString();

                    // SET PROPERTIES OF USER
                    gameManager.userRole = lobbyManager.brainstormRoles[(int)jsonObject["userRole"] - 1];
                    break;

                case "create brainstorm widget":
                    Debug.Log("Create brainstorm widget");
                    // Here properties is a JSON-encoded string whose content is itself JSON; for
                    // example, "\"{}\"" first becomes the text {} and only then is parsed into an
                    // object. The update and delete cases follow the same two steps.
                    string createJson = JsonConvert.DeserializeObject<string>(data.properties);
                    jsonObject = JObject.Parse(createJson);
                    lobbyManager.CreateBrainstromWidget(jsonObject);
                    break;
                case "update brainstorm widget":
                    Debug.Log("Update brainstorm widget");
                    Debug.Log(data.properties);
                    string updateJson = JsonConvert.DeserializeObject<string>(data.properties);
                    jsonObject = JObject.Parse(updateJson);
                    lobbyManager.UpdateBrainstormWidget(jsonObject);
                    break;
                case "delete brainstorm widget":
                    string deleteJson = JsonConvert.DeserializeObject<string>(data.properties);
                    jsonObject = JObject.Parse(deleteJson);
                    lobbyManager.DeleteBrainstormWidget(jsonObject);
                    Debug.Log("Delete brainstorm widget");
                    break;

                // An unknown action is logged to the console and to the user log, and the message
                // is dropped.
                default:
                    Debug.LogWarning(data.action + " ACTION NOT RECOGNIZED on WS_LobbyBrainstorm");
                    UserLogManager.Instance.AddLog("Action not recognized : " + data.action);
                    break;
            }
        }
    }
}
