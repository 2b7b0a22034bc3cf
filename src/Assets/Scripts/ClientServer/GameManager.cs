using NativeWebSocket;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    #region VARIABLES
    [Header("User")]
    public string idMember;
    public string entityID;
    public string userName;
    public string accessToken;
    public string plateforme = "Desktop";

    [Header("Brainstorm")]
    public BrainstormProperties room = new BrainstormProperties();
    public BrainstormActions userRole;

    [Header("Server")]
    public string websocketUrl;
    public WebSocket ws;
    public WS_Client client;

    [Header("Managers")]
    public CursorManager cursorManager;
    public KeyboardManager keyboardManager;
    public EmojiDetector emojiDetector;

    private bool signedIn;
    #endregion

    #region UNITY_FUNCTS
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // Open the session's websocket, its messages go to the client of the actual scene
        ws = new WebSocket(websocketUrl);
        ws.OnMessage += bytes => { if (client) client.ReceiveServerMessage(bytes); };
        ws.OnError += error => UserLogManager.Instance.AddLog("Websocket error : " + error);
        ws.OnClose += code => Debug.Log("Websocket closed : " + code);
        _ = ws.Connect();
    }

    private void Update()
    {
        // Messages are handled on the main thread
        ws.DispatchMessageQueue();

        // Signed in : the dashboard opens
        if (!signedIn && !string.IsNullOrEmpty(idMember))
        {
            signedIn = true;
            SceneManager.LoadScene(plateforme == "Desktop" ? "Dashboard" : "Dashboard - Mobile");
        }
    }
    #endregion

    /// <summary>
    /// Send the stored access token, the server answers with the member id
    /// </summary>
    public async void CheckToken()
    {
        DataEmit data = new DataEmit { action = "check token", properties = accessToken };
        if (ws.State == WebSocketState.Open) await ws.SendText(JsonUtility.ToJson(data));
    }
}
