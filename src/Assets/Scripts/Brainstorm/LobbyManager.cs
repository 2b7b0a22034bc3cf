/*
 * Runs the brainstorm lobby. It turns server records into widgets in a grid, keeps the selected
 * brainstorm in actualBrainstormProperties, and builds create, update and delete requests from the
 * create panel. Each REST reply is relayed through the websocket client as a create, update or
 * delete event. It is then applied locally through the same widget methods that handle fetched
 * records. Dates are sent to the server as UTC strings and are turned into local time for display
 * and comparison. The one argument dictionary is reused by every request builder, which clears it
 * first.
 */
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using System.Collections.Generic;
using UnsplashExplorerForUnity;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Threading.Tasks;

public class LobbyManager : MonoBehaviour
{
    [SerializeField] private GalleryExampleScript galleryExampleScript;

    [Header("Create Brainstorm Panel")]
    [SerializeField] private CreateBrainstormPanel createBrainstormPanel;

    [Header("Right Panel Components")]
    public RightPanelManager rightPanelManager;
    [SerializeField] public GameObject rightPanel;
    [SerializeField] private TextMeshProUGUI brainstormName;
    [SerializeField] private TextMeshProUGUI creationDate;
    [SerializeField] private TextMeshProUGUI creationHour;
    [SerializeField] private TextMeshProUGUI organisatorName;
    [SerializeField] private TMP_InputField nameInputField;
    [SerializeField] private TMP_InputField commentInputField;
    [SerializeField] private GameObject participantsTab;
    [SerializeField] private GameObject commentsTab;
    public string lobbyBrainstormCode;

    /// <summary>
    /// Shared by every REST and websocket request built here; each builder clears it before filling
    /// it.
    /// </summary>
    private SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();

    // Brainstorm UI items
    public GameObject brainstormGrid;

    [Header("Roles")]
    public List<BrainstormActions> brainstormRoles = new List<BrainstormActions>();

    [Header("Status")]
    [SerializeField] private TextMeshProUGUI brainstormStatus;
    [SerializeField] private GameObject started;
    [SerializeField] private GameObject cancel;
    [SerializeField] private GameObject paused;
    [SerializeField] private GameObject wait;

    // Join Brainstorm
    [Header("Join Button")]
    [SerializeField] private Button joinBrainstorm;

    /// <summary>
    /// Instances must carry a BrainstormInfo component, which CreateBrainstromWidget reads right
    /// after instantiating.
    /// </summary>
    public GameObject brainstormPrefab;
    public WidgetSelectFeedBack widgetSelectFeedBack;
    /// <summary>
    /// The brainstorm last selected through a widget; the invitation manager and the update,
    /// participant and comment requests all read its id.
    /// </summary>
    public BrainstormProperties actualBrainstormProperties;

    public BrainstormParticipantsManager brainstormParticipantsManager;
    public BrainstormCommentsManager brainstormCommentsManager;
    public BrainstormOptionsManager brainstormOptionsManager;

    public InvitationManager brainstormInvitationManager;
    public WaitingRoomManager waitingRoomManager;


    [Header("Search Brainstorm")]
    [SerializeField] private SearchBrainstorm searchBrainstorm;
    public WS_Client wsClient;

    /// <summary>
    /// If no GameManager exists, scene 0 is loaded instead and no listeners are wired.
    /// </summary>
    private void Start()
    {
        if (FindFirstObjectByType<GameManager>())
        {
            //Listen event trigger
            createBrainstormPanel.GetMembers();

            // Each of these input fields, when selected, opens the GameManager's on-screen
            // keyboard for that field; missing fields are skipped.
            if(nameInputField)
            {
                nameInputField.onSelect.AddListener((string input) =>
                {
                    OnInputFieldSelected(nameInputField);
                });
            }
            if (commentInputField)
            {
                commentInputField.onSelect.AddListener((string input) =>
                {
                    OnInputFieldSelected(commentInputField);
                });
            }

            if (createBrainstormPanel.brainstormTheme)
            {
                createBrainstormPanel.brainstormTheme.onSelect.AddListener((string input) =>
                {
                    OnInputFieldSelected(createBrainstormPanel.brainstormTheme);
                });
            }
        }
        else
            SceneManager.LoadScene(0);
    }

    #region Brainstorm create / update / delete
    public void CreateBrainstormOnBDD()
    {
        argument.Clear();
        // The date text must match dd-MM-yyyy or ParseExact throws. The chosen hour and minute
        // option texts are parsed as integers and added to local midnight, so options "14" and
        // "30" give 14:30 local. That time is converted to UTC and sent as yyyy-MM-dd HH:mm.
        string chosenDate = DateTime.ParseExact(createBrainstormPanel.brainstormDate.text, "dd-MM-yyyy", null).AddHours(int.Parse(createBrainstormPanel.brainstormHour.options[createBrainstormPanel.brainstormHour.value].text)).AddMinutes(int.Parse(createBrainstormPanel.brainstormMinute.options[createBrainstormPanel.brainstormMinute.value].text)).ToUniversalTime().ToString("yyyy-MM-dd HH:mm");
        argument.Add("name", createBrainstormPanel.brainstormTheme.text);
        argument.Add("brainstormDate", chosenDate);
        // Background ids are the chooser index plus one, so index 0 is sent as 1.
        argument.Add("idBrainstormBackground", (createBrainstormPanel.chooseBrainstormBkgd.i + 1).ToString());
        argument.Add("participant", createBrainstormPanel.memberSelectorManager.GetSelectedMembers());

        // With no photo picked, a single space is sent as imageID instead of an empty value.
        if(galleryExampleScript.actualPhotoID == string.Empty)
        {
            argument.Add("imageID", " ");
        }
        else
        {
            argument.Add("imageID", galleryExampleScript.actualPhotoID);
        }

        // BrainstormCodeReceived reads the participant list back from the arguments it receives,
        // so the "participant" key added above must stay.
        ApiManager.Instance.SendRequest2("/v1/entity/brainstorms/create.php", BrainstormCodeReceived, argument);
    }

    /// <summary>
    /// Sends only what differs from the selected brainstorm; idBrainstorm is always the first
    /// entry.
    /// </summary>
    public void UpdateBrainstormOnBDD()
    {
        argument.Clear();
        argument.Add("idBrainstorm", actualBrainstormProperties.idBrainstorm.ToString());

        if (actualBrainstormProperties.name != createBrainstormPanel.brainstormTheme.text)
            argument.Add("name", createBrainstormPanel.brainstormTheme.text);

        DateTime chosenLocalDate = DateTime.ParseExact(createBrainstormPanel.brainstormDate.text, "dd-MM-yyyy", null).AddHours(int.Parse(createBrainstormPanel.brainstormHour.options[createBrainstormPanel.brainstormHour.value].text)).AddMinutes(int.Parse(createBrainstormPanel.brainstormMinute.options[createBrainstormPanel.brainstormMinute.value].text));
        string chosenDate = chosenLocalDate.ToUniversalTime().ToString("yyyy-MM-dd HH:mm");

        // The stored date is kept in local yyyy-MM-dd HH:mm form by CreateBrainstromWidget, so the
        // comparison uses the local value while the UTC value is what gets sent.
        if(actualBrainstormProperties.brainstormDate != chosenLocalDate.ToString("yyyy-MM-dd HH:mm"))
            argument.Add("brainstormDate", chosenDate);

        if(actualBrainstormProperties.idBrainstormBackground != createBrainstormPanel.chooseBrainstormBkgd.i+1)
            argument.Add("idBrainstormBackground", (createBrainstormPanel.chooseBrainstormBkgd.i+1).ToString());

        // An empty photo id means none was picked in this session, so the stored image is left as
        // it is.
        if (galleryExampleScript.actualPhotoID != string.Empty && galleryExampleScript.actualPhotoID != actualBrainstormProperties.imageID)
            argument.Add("imageID", galleryExampleScript.actualPhotoID);

        // Each participant diff comes back as a JSON array string, and "[]" means nothing to
        // report in that category.
        string participants = createBrainstormPanel.memberSelectorManager.GetAddedParticipants(createBrainstormPanel.participants);
        if(participants != "[]")
            argument.Add("participantAdded", participants);
        participants = createBrainstormPanel.memberSelectorManager.GetUpdatedParticipants(createBrainstormPanel.participants);
        if (participants != "[]")
            argument.Add("participantUpdated", participants);
        participants = createBrainstormPanel.memberSelectorManager.GetRemovedParticipants(createBrainstormPanel.participants);
        if (participants != "[]")
            argument.Add("participantRemoved", participants);

        // A count of 1 means only idBrainstorm was added, so nothing changed and no request is
        // sent.
        if(argument.Count == 1)
            return;

        ApiManager.Instance.SendRequest2("/v1/entity/brainstorms/update.php", BrainstormUpdated, argument);
    }

    public void DeleteBrainstormOnBDD(int idBrainstorm)
    {
        argument.Clear();
        argument.Add("idBrainstorm", idBrainstorm.ToString());
        ApiManager.Instance.SendRequest2("/v1/entity/brainstorms/delete.php", BrainstormDeleted, argument);
    }

    /// <summary>
    /// The reply is parsed as the new brainstorm record. The participant list sent with the request
    /// is attached so websocket listeners get it too. The same record then builds the local widget,
    /// so it must hold every id field CreateBrainstromWidget casts.
    /// </summary>
    public void BrainstormCodeReceived(string message, SerializableDictionary<string, string> argument)
    {
        JObject brainstorm = JObject.Parse(message);
        brainstorm["participant"] = argument["participant"];

        Debug.Log("Room Properties: " + brainstorm);
        wsClient.CreateRequest("create brainstorm", brainstorm.ToString());
        CreateBrainstromWidget(brainstorm);
    }

    /// <summary>
    /// The reply message becomes the participant value. Added and updated lists are left out of the
    /// broadcast, but participantRemoved is copied along with the changed fields.
    /// UpdateBrainstormWidget sends keys it doesn't handle, such as that one, to its default case.
    /// </summary>
    public void BrainstormUpdated(string participant, SerializableDictionary<string, string> argument)
    {
        JObject brainstormInfo = new JObject();
        brainstormInfo["participant"] = participant;


        foreach(KeyValuePair<string, string> item in argument)
        {
            if (item.Key == "participantAdded" || item.Key == "participantUpdated")
                continue;
            else
                brainstormInfo[item.Key] = item.Value;
        }

        wsClient.CreateRequest("update brainstorm", brainstormInfo.ToString());
        UpdateBrainstormWidget(brainstormInfo);
    }

    /// <summary>
    /// The brainstorm code is read from the options manager's current brainstormInfo, not from the
    /// request, so it reflects whatever that panel last held.
    /// </summary>
    public void BrainstormDeleted(string participant, SerializableDictionary<string, string> argument)
    {
        JObject brainstorm = new JObject();
        brainstorm["idBrainstorm"] = argument["idBrainstorm"];
        brainstorm["brainstormCode"] = brainstormOptionsManager.brainstormInfo.properties.code;
        brainstorm["participant"] = participant;

        wsClient.CreateRequest("delete brainstorm", brainstorm.ToString());
        DeleteBrainstormWidget(brainstorm);
    }
    #endregion

    #region Brainstorm joined / leaved - not used
    /// <summary>
    /// The properties value is a JsonUtility string nested inside the outer JSON object, and it is
    /// sent with the entity id and access token.
    /// </summary>
    public void JoinBrainstorm()
    {
        JObject properties = new JObject();
        properties["brainstormProperties"] = JsonUtility.ToJson(actualBrainstormProperties);
        properties["idEntity"] = wsClient.gameManager.entityID;
        properties["accessToken"] = wsClient.gameManager.accessToken;

        DataEmit data = new DataEmit
        {
            action = "try join brainstorm",
            properties = properties.ToString()
        };

        wsClient.SendData(JsonUtility.ToJson(data));
    }
    public void tryJoinBrainstormWithUrl()
    {

    }
    #endregion

    #region Synch widget from BDD
    /// <summary>
    /// Takes a JSON array of brainstorm records and builds one widget per element; an empty array
    /// builds nothing. Each element is turned back into text and parsed again as a JObject.
    /// </summary>
    public void GetBrainstorm(string brainstormInfo)
    {
        JArray brainstorms = JArray.Parse(brainstormInfo);
        // Itérer sur chaque élément de l'array
        List<string> jsonManager = new List<string>();
        foreach (JToken representative in brainstorms)
        {
            string represntativeJson = representative.ToString();
            jsonManager.Add(represntativeJson);
        }

        foreach (var representative in jsonManager)
        {
            JObject roomInfo = JObject.Parse(representative);
            CreateBrainstromWidget(roomInfo);
        }
    }

    /// <summary>
    /// This uses SendRequest rather than SendRequest2, and the reply goes straight to the
    /// participants manager.
    /// </summary>
    public void GetParticipant()
    {
        argument.Clear();
        argument.Add("idBrainstorm", actualBrainstormProperties.idBrainstorm.ToString());
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/participants.php", brainstormParticipantsManager.ParticipantReceived, argument);
    }

    /// <summary>
    /// Comments are requested over the websocket rather than the REST API, with the argument
    /// dictionary serialized by JsonUtility as the message properties.
    /// </summary>
    public void GetComment()
    {
        argument.Clear();
        argument["idBrainstorm "] = actualBrainstormProperties.idBrainstorm.ToString();
        argument["code"] = actualBrainstormProperties.code;
        argument["idEntity"] = wsClient.gameManager.entityID;

        DataEmit data = new DataEmit
        {
            action = "get brainstorm comment",
            properties = JsonUtility.ToJson(argument)
        };
        wsClient.SendData(JsonUtility.ToJson(data));
    }
    #endregion

    /// <summary>
    /// The numeric fields are cast directly from the JSON, so a record lacking idBrainstorm,
    /// idBrainstormStatus, idBrainstormRole, idBrainstormBackground or idInvState throws here. The
    /// string fields use ?. and stay null when absent.
    /// </summary>
    public void CreateBrainstromWidget(JObject roomInfo)
    {
        BrainstormProperties properties = new BrainstormProperties
        {
            code = roomInfo["code"]?.ToString(),
            name = roomInfo["name"]?.ToString(),
            imageID = roomInfo["imageID"]?.ToString(),
            idBrainstorm = (int)roomInfo["idBrainstorm"],
        };

        // A date string without a zone parses with unspecified kind, which ToLocalTime treats as
        // UTC; the local result is stored as yyyy-MM-dd HH:mm.
        DateTime dateParseUTC = DateTime.Parse((string)roomInfo["brainstormDate"]);
        dateParseUTC = dateParseUTC.ToLocalTime();
        properties.brainstormDate = dateParseUTC.ToString("yyyy-MM-dd HH:mm");

        properties.idBrainstormStatus = (int)roomInfo["idBrainstormStatus"];
        properties.libBrainstormStatus = roomInfo["libBrainstormStatus"]?.ToString();

        properties.idBrainstormRole = (int)roomInfo["idBrainstormRole"];
        properties.libBrainstormRole = roomInfo["libBrainstormRole"]?.ToString();

        properties.idBrainstormBackground = (int)roomInfo["idBrainstormBackground"];
        properties.libBrainstormBackground = roomInfo["libBrainstormBackground"]?.ToString();

        properties.organisatorName = roomInfo["organisatorName"]?.ToString();
        properties.nbrParticipants = roomInfo["nbrParticipants"]?.ToString();
        properties.idInvState = (int)roomInfo["idInvState"];
        properties.libInvState = roomInfo["libInvState"]?.ToString();

        BrainstormProperties roomProperties= properties;
        GameObject brainstormObject = Instantiate(brainstormPrefab);
        // SetParent keeps world scale by default, so local scale is reset to 1 to make the widget
        // follow the grid's scale.
        brainstormObject.transform.SetParent(brainstormGrid.transform);
        brainstormObject.transform.localScale = new Vector3(1, 1, 1);

        // On mobile, lobbyBrainstormCode ends up holding the code of the last widget created.
        if(wsClient.plateforme == "Mobile")
        {
            lobbyBrainstormCode = roomProperties.code;
        }

        BrainstormInfo brainstorm = brainstormObject.GetComponent<BrainstormInfo>();
        // The status id is shifted down by one before the cast, so status id 1 becomes enum value
        // 0.
        brainstorm.SetBrainstormInfo(roomProperties, (BrainstormStatus)(roomProperties.idBrainstormStatus - 1));
        // Update and delete later find this widget by id through this search list.
        searchBrainstorm.AddBrainstormToList(brainstormObject, roomProperties.name, roomProperties.idBrainstorm);
    }


    /// <summary>
    /// Applies only the keys present in roomInfo to an existing widget. If no widget has that id,
    /// the full record is fetched instead and GetBrainstorm creates it.
    /// </summary>
    public void UpdateBrainstormWidget(JObject roomInfo)
    {
        GameObject brainstormObject = searchBrainstorm.GetBrainstormObject(roomInfo["idBrainstorm"].ToObject<int>());
        if (brainstormObject)
        {
            BrainstormInfo brainstorm = brainstormObject.GetComponent<BrainstormInfo>();
            foreach (KeyValuePair<string, JToken> item in roomInfo)
            {
                Debug.Log(item.Key + " " + item.Value?.ToString());
                // idBrainstorm is the lookup key and participant is only for websocket listeners,
                // so neither changes the widget.
                if (item.Key == "idBrainstorm")
                    continue;
                if (item.Key == "participant")
                    continue;

                switch (item.Key)
                {
                    case "name":
                        brainstorm.properties.name = item.Value.ToString();
                        brainstorm.brainstormName.text = item.Value.ToString();
                        break;
                    
                    case "brainstormDate":
                        // The same UTC-to-local conversion as in creation, and the date and hour
                        // labels are rebuilt from the raw value.
                        DateTime dateParseUTC = DateTime.Parse(item.Value.ToString());
                        dateParseUTC = dateParseUTC.ToLocalTime();
                        brainstorm.properties.brainstormDate = dateParseUTC.ToString("yyyy-MM-dd HH:mm");
                        brainstorm.dateText.text = DateTime.Parse(item.Value.ToString()).ToLocalTime().ToString("dd-MM-yyyy");
                        brainstorm.hourText.text = DateTime.Parse(item.Value.ToString()).ToLocalTime().ToString("HH:mm");
                        break;
                    case "idBrainstormStatus":
                        brainstorm.properties.idBrainstormStatus = item.Value.ToObject<int>();
                        break;
                    case "idBrainstormBackground":
                        brainstorm.properties.idBrainstormBackground = item.Value.ToObject<int>();
                        break;
                    case "imageID":
                        brainstorm.properties.imageID = item.Value.ToString();
                        brainstorm.SetImageBackground(item.Value.ToString());
                        break;
                    default:
                        Debug.LogWarning("Categorie not found : " + item.Key);
                        break;
                }
            }
        }
        else
        {
            // The fetched reply is handled by GetBrainstorm, which expects a JSON array of
            // records.
            argument.Clear();
            argument.Add("idBrainstorm", roomInfo["idBrainstorm"].ToString());
            ApiManager.Instance.SendRequest("/v1/entity/brainstorms/brainstormById.php", GetBrainstorm, argument);
        }
    }

    /// <summary>
    /// If the deleted brainstorm is the selected one, its options panel is hidden. On desktop the
    /// right panel and the selection highlight are also reset.
    /// </summary>
    public void DeleteBrainstormWidget(JObject roomInfo)
    {
        if (actualBrainstormProperties.idBrainstorm == roomInfo["idBrainstorm"].ToObject<int>())
        {
            if (wsClient.plateforme == "Desktop")
            {
                rightPanelManager.HidePanel();
                widgetSelectFeedBack.Reset();
            }
            brainstormOptionsManager.brainstormOptions.SetActive(false);
        }


        // When no widget has this id, nothing more happens, so a repeated delete event changes
        // nothing.
        GameObject brainstormObject = searchBrainstorm.GetBrainstormObject(roomInfo["idBrainstorm"].ToObject<int>());
        if (brainstormObject)
        {
            searchBrainstorm.RemoveBrainstormFromList(roomInfo["idBrainstorm"].ToObject<int>());
            Destroy(brainstormObject);
        }
    }

    /// <summary>
    /// The continuation is scheduled on the synchronization context current at call time. Called
    /// from the main thread, the texture and UI updates therefore run on Unity's main thread.
    /// </summary>
    public static void DownloadUnsplashPhoto(UnsplashPhoto photo)
    {
        // Download the Unsplash photo (you might want to change this size)
        UnsplashPhotoSize photoSize = UnsplashPhotoSize.Thumb;

        // Download the photo
        UnsplashDownloader unsplashDownloader = new UnsplashDownloader();
        UnsplashExplorerForUnity.TaskExtensions.LogExceptions(unsplashDownloader.DownloadPhotoAsync(photo, new Progress<float>(), photoSize)
            .ContinueWith(t => 
            {
                if (t.IsCanceled)
                {
                    Debug.Log("Download cancelled");
                    UserLogManager.Instance.AddLog("Download cancelled");
                }
                else if (t.IsFaulted)
                {
                    Debug.LogException(t.Exception);
                    UserLogManager.Instance.AddLog($"Download faulted: {t.Exception}");
                }
                else
                {
                    // Get the downloaded image into a Texture2D object
                    Texture2D photoTexture = t.Result;

                    // Only the first pending entry whose imageID matches the photo gets the
                    // texture, and that entry is removed. The loop breaks straight after, so the
                    // foreach does not go on over the changed list.
                    foreach (var item in GalleryExampleScript.brainstormAndImageID)
                    {
                        if (item.imageID == photo.id)
                        {
                            item.brainstormInfo.brainstormImage.texture = photoTexture;
                            // The fitter's ratio is width over height, so a 200×100 texture gives
                            // 2.
                            item.brainstormInfo.brainstormImage.GetComponent<AspectRatioFitter>().aspectRatio = (float)photoTexture.width / photoTexture.height;
                            GalleryExampleScript.brainstormAndImageID.Remove(item);
                            break;
                        }
                    }
                    // brainstormNumber drops by one for each successful download, whether or not a
                    // matching entry was found. When it reaches zero, any entries still left are
                    // cleared.
                    GalleryExampleScript.brainstormNumber--;
                    if(GalleryExampleScript.brainstormNumber == 0)
                    {
                        GalleryExampleScript.brainstormAndImageID.Clear();
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext()));
    }

    private void OnInputFieldSelected(TMP_InputField inputField)
    {
        wsClient.gameManager.keyboardManager.OpenKeyboard(inputField);
    }

    private void OnInputFieldDeselected()
    {
        wsClient.gameManager.keyboardManager.CloseKeyboard();
    }

    /// <summary>
    /// Makes the clicked widget's properties the current selection and copies its texts and status
    /// flags into the right panel. Participants and comments are reloaded only if their tab is
    /// open.
    /// </summary>
    public void UpdateBrainstormRightPanel(BrainstormInfo brainstorm)
    {
        actualBrainstormProperties = brainstorm.properties;
        if(rightPanelManager)
            rightPanelManager.ShowPanel();
        lobbyBrainstormCode = brainstorm.properties.code;
        organisatorName.text = brainstorm.organisatorName.text;
        creationDate.text = brainstorm.dateText.text;
        creationHour.text = brainstorm.hourText.text;
        brainstormName.text = brainstorm.brainstormName.text;

        wait.SetActive(brainstorm.wait.activeSelf);
        paused.SetActive(brainstorm.paused.activeSelf);
        started.SetActive(brainstorm.started.activeSelf);
        cancel.SetActive(brainstorm.cancel.activeSelf);
        // The accept/decline buttons show only for invitation state 1.
        brainstormInvitationManager.SetStateBtn(actualBrainstormProperties.idInvState == 1);

        if (participantsTab.activeSelf)
        {
            GetParticipant();
        }

        if(commentsTab.activeSelf)
        {
            GetComment();
        }
    }

    /// <summary>
    /// On mobile each widget holds its own participant, comment and invitation controls. The shared
    /// managers are pointed at the selected widget's objects so their later calls act on that
    /// widget.
    /// </summary>
    public void UpdateManagerOnLobbyMobile(BrainstormInfo brainstorm)
    {
        actualBrainstormProperties = brainstorm.properties;
        brainstormParticipantsManager.participantsParent = brainstorm.participantParent;
        brainstormCommentsManager.actualBrainstormCode = brainstorm.properties.code;
        brainstormCommentsManager.commentParent = brainstorm.commentParent.gameObject;
        brainstormCommentsManager.actualBrainstorm = brainstorm.gameObject;
        brainstormCommentsManager.scrollRect = brainstorm.commentParent.GetComponent<ScrollRectEx>();
        brainstormCommentsManager.commentAction = brainstorm.commentAction;
        brainstormCommentsManager.commentsInputField = brainstorm.commentInputField;
        brainstormInvitationManager.btnsObject = brainstorm.btnsObject;
        brainstormInvitationManager.btnJoin = brainstorm.btnJoin;
        brainstormInvitationManager.SetStateBtn(actualBrainstormProperties.idInvState == 1); //0 = not participating, 1 = invited, 2 = accepted, 3 = declined
    }

    /// <summary>
    /// The leave message is sent before the scene changes. The dashboard scene is chosen by the
    /// GameManager's platform string.
    /// </summary>
    public void LeaveLobby()
    {
        DataEmit data = new DataEmit
        {
            action = "leave entity"
        };
        wsClient.SendData(JsonUtility.ToJson(data));

        SceneManager.LoadScene((wsClient.gameManager.plateforme == "Desktop") ? "Dashboard" : "Dashboard - Mobile");
    }
}
