/*
 * Base WebSocket client shared by scene-specific subclasses. Start finds the GameManager,
 * registers this component as its client, borrows the socket the GameManager holds, and then runs
 * OnSceneLoaded for the active scene. Brainstorm view scenes announce the room with a "brainstorm
 * joined" message. Lobby scenes ask the HTTP API for the brainstorm list and hand the reply to
 * lobbyManager.GetBrainstorm. Outgoing messages are DataEmit objects serialized to JSON; incoming
 * ones go to ReceiveServerMessage, which subclasses override.
 */
using Newtonsoft.Json.Linq;
using NativeWebSocket;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

#region DATA TEMPLATE
/// <summary>
/// Every message has this shape. Because properties is a plain string, structured content such as
/// the join payload travels as JSON text nested inside the outer JSON.
/// </summary>
[Serializable]
public class DataEmit
{
    public string action;
    public string properties;
}
#endregion

public class WS_Client : MonoBehaviour
{
    #region VARIABLES
    WebSocket ws;

    public SerializableDictionary<string,string> argument = new SerializableDictionary<string,string>(); 
    
    public LobbyManager lobbyManager;
    public GameManager gameManager;
    public string plateforme = "";
    #endregion

    #region UNITY_FUNCTS
    // Start is called before the first frame update
    protected virtual void Start()
    {
        //Get Data
        gameManager = Object.FindFirstObjectByType<GameManager>();
        gameManager.client = this;
        // Only a reference is kept; SendData goes back to gameManager.ws whenever this one is not
        // open.
        ws = gameManager.ws;

        //Initialize Client
        OnSceneLoaded(SceneManager.GetActiveScene());
        // plateforme is copied from the GameManager after OnSceneLoaded has already run.
        plateforme = gameManager.plateforme;
    }

    // Update is called once per frame
    void Update()
    {
    }

    async void OnApplicationQuit()
    {
        UserLogManager.Instance.AddLog("Quit Application!");
        await ws.Close();
    }
    #endregion

    #region EMIT
    /// <summary>
    /// Create and Send a Json msg
    /// </summary>
    /// <param name="action">MESSAGE TYPE</param>
    /// <param name="properties">MESSAGE CONTENT</param>
    public void CreateRequest(string action, string properties)
    {
        DataEmit dataEmit = new DataEmit();
        dataEmit.action = action;
        dataEmit.properties = properties;
        SendData(JsonUtility.ToJson(dataEmit));
    }

    /// <summary>
    /// Send a Json msg
    /// </summary>
    /// <param name="data">JSON CONTENT FORMAT WITH MSG-TYPE AND MSG-CONTENT</param>
    public async void SendData(string data)
    {
        // If the cached socket is missing or not open, the GameManager's current one is tried.
        // When that is not open either, the message is dropped without an error or a retry.
        if (ws?.State != WebSocketState.Open) ws = gameManager.ws;
        if (ws?.State == WebSocketState.Open)
        {
            await ws.SendText(data);
        }
    }
    #endregion
    
    #region RECEIVE
    public virtual void ReceiveServerMessage(byte[] bytes)
    {
        
    }
    #endregion

    #region BRAINSTORM
    public void OnSceneLoaded(Scene scene)
    {
        // Nothing is sent without a socket. A socket that is not open, or any scene other than the
        // four listed, also does nothing.
        if(ws==null) return;
            
        Debug.Log("On Scene Loaded");

        if (ws.State == WebSocketState.Open)
        {
            switch (scene.name)
            {
                case "Brainstorm-View":
                case "Brainstorm-View - Mobile":
                    JObject data = new JObject();
                    data["code"] = gameManager.room.code;
                    data["idEntity"] = gameManager.entityID;
                    
                    DataEmit dataEmit = new DataEmit();
                    dataEmit.action = "brainstorm joined";
                    dataEmit.properties = data.ToString();
                    UserLogManager.Instance.AddLog("Brainstorm " + gameManager.room.code + " joined !");
                    SendData(JsonUtility.ToJson(dataEmit));
                    break;
                
                case "BrainstormLobby":
                case "BrainstormLobby - Mobile":
                    // lobbyManager must be assigned in lobby scenes, since its GetBrainstorm
                    // receives the API reply.
                    ApiManager.Instance.SendRequest("/v1/entity/brainstorms.php", lobbyManager.GetBrainstorm);
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// computer for Desktop
    /// phone for Mobile
    /// </summary>
    /// <returns>plateforme where the app is executed</returns>
    public string GetPlateform()
    {
        // This is integer division, so the ratio is 0 only when the width is smaller than the
        // height. For example, 1080 / 1920 gives 0 and returns Mobile, while 1920 / 1080 gives 1
        // and returns Desktop.
        if (Screen.width / Screen.height == 0)
        {
            return "Mobile";
        }
        else
        {
            return "Desktop";
        }
    }

    #region FORMATING
    public bool IsJsonArray(string jsonData)
    {
        // Returns true only for text ending with ]}, such as {"items":[1,2]}; a bare array like
        // [1,2] returns false.
        jsonData = jsonData.Trim();  // Supprime les espaces inutiles
        
        // Vérifie si la chaîne se termine par ']}'
        return jsonData.EndsWith("]}");
    }
    #endregion
}
