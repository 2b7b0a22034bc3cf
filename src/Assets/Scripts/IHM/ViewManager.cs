/*
 * Connects the brainstorm view to the WebSocket client. It sends join and leave messages for the
 * current entity, applies brainstorm data received as JSON to the title and background, and opens
 * the on-screen keyboard when a note, vote, comment or section input field is selected. The
 * GameManager is looked up at start, and the send and data methods rely on it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

public class ViewManager : MonoBehaviour
{
    public WS_Client wsClient;
    private GameManager gameManager;

    public TextMeshProUGUI roomCode;
    [Header("Roles")]
    public List<BrainstormActions> brainstormRoles = new List<BrainstormActions>();

    [SerializeField] public GameObject organisatorPrefab;

    [Header("Organisator")]
    public GameObject anonymousCanvas;

    [Header("InputField")]
    [SerializeField] private TMP_InputField createNoteInputField;
    [SerializeField] private TMP_InputField modifyNoteInputField;
    [SerializeField] private TMP_InputField voteInputField;
    [SerializeField] private TMP_InputField commentVoteInputField;
    [SerializeField] private TMP_InputField askCommentVoteInputField;
    [SerializeField] private TMP_InputField modifySectionInputField;

    public List<GameObject> backgrounds = new List<GameObject>();

    [Header("Debug")]
    public bool redirect = true;

    void Start()
    {
        gameManager = FindFirstObjectByType<GameManager>();
        // Without a GameManager the scene at index 0 is loaded unless the debug flag redirect is
        // off, and no keyboard listeners are attached.
        if (!gameManager)
        {
            if (redirect) UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }
        else
        {
            // Each field opens the keyboard manager's keyboard bound to that same field when
            // selected.
            createNoteInputField.onSelect.AddListener(_ => OnInputFieldSelected(createNoteInputField, "name"));
            modifyNoteInputField.onSelect.AddListener(_ => OnInputFieldSelected(modifyNoteInputField, "name"));
            voteInputField.onSelect.AddListener(_ => OnInputFieldSelected(voteInputField, "name"));
            commentVoteInputField.onSelect.AddListener(_ => OnInputFieldSelected(commentVoteInputField, "name"));
            modifySectionInputField.onSelect.AddListener(_ => OnInputFieldSelected(modifySectionInputField, "name"));
            askCommentVoteInputField.onSelect.AddListener(_ => OnInputFieldSelected(askCommentVoteInputField, "name"));
        }
    }

    public void TryReconnectToBrainstormOnServer(BrainstormProperties brainstormProperties)
    {
        JObject jsonObject = new JObject();
        // The properties become JSON text stored as a string value, and the whole object is turned
        // into text again inside DataEmit, so the server gets JSON nested inside strings.
        jsonObject["brainstormProperties"] = JsonUtility.ToJson(brainstormProperties);
        jsonObject["idEntity"] = gameManager.entityID;
        // The entity id comes from the GameManager found at start; the token comes from the
        // client's own GameManager reference.
        jsonObject["accessToken"] = wsClient.gameManager.accessToken;

        DataEmit data = new DataEmit { action = "try join brainstorm", properties = jsonObject.ToString() };
        wsClient.SendData(JsonUtility.ToJson(data));
    }

    public void TryLeaveBrainstorm()
    {
        JObject jsonObject = new JObject()
        {
            ["idEntity"] = gameManager.entityID
        };

        DataEmit data = new DataEmit() { action = "brainstorm leaved", properties = jsonObject.ToString() };
        // Logs with the title text that SetBrainstormData set, before sending.
        UserLogManager.Instance.AddLog("Brainstorm " + roomCode.text + " leaved !");
        wsClient.SendData(JsonUtility.ToJson(data));
    }

    public void SetBrainstormData(string data)
    {
        BrainstormProperties brainstormProperties = JsonUtility.FromJson<BrainstormProperties>(data);

        gameManager.room = brainstormProperties;

        roomCode.text = brainstormProperties.name;

        // An Empty background leaves both backgrounds as they were; SWOT shows the first and any
        // other value shows the second, so the list needs at least two entries.
        if (brainstormProperties.libBrainstormBackground == "Empty") return;

        if (brainstormProperties.libBrainstormBackground == "SWOT")
        {
            backgrounds[0].SetActive(true);
            backgrounds[1].SetActive(false);
        }

        else
        {
            backgrounds[0].SetActive(false);
            backgrounds[1].SetActive(true);
        }
    }

    public void CreateOrganisatorPrefab()
    {
        GameObject CreatedOrganisatorWidget = Instantiate(organisatorPrefab);
    }

    private void OnInputFieldSelected(TMP_InputField inputField, string target)
    {
        wsClient.gameManager.keyboardManager.OpenKeyboard(inputField);
    }
}
