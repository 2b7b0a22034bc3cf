/*
 * Fills a brainstorm widget from its properties: name, organiser, date and hour parsed from the
 * date string, one status marker and a background photo fetched through LobbyManager. A click
 * selects the brainstorm in the lobby's comment and option managers. It then updates the mobile
 * lobby or the desktop right panel, depending on the websocket client's platform.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnsplashExplorerForUnity;

public class BrainstormInfo : MonoBehaviour, IPointerClickHandler
{
    public BrainstormProperties properties;
    public List<BrainstormCommentProperties> commentsList = new List<BrainstormCommentProperties>();

    [Header("Widget")]
    public TextMeshProUGUI brainstormName;
    public TextMeshProUGUI dateText;
    public TextMeshProUGUI hourText;
    public TextMeshProUGUI organisatorName;
    public RawImage brainstormImage;

    [Header("Status")]
    public GameObject wait;
    public GameObject paused;
    public GameObject started;
    public GameObject cancel;

    [Header("Mobile")]
    public GameObject btnsObject;
    public GameObject btnJoin;
    public Transform participantParent;
    public Transform commentParent;
    public SetCommentMenu commentAction;
    public TMP_InputField commentInputField;

    private LobbyManager lobbyManager;

    private void Start()
    {
        lobbyManager = FindFirstObjectByType<LobbyManager>();
    }

    public void SetBrainstormInfo(BrainstormProperties brainstormProperties, BrainstormStatus status)
    {
        properties = brainstormProperties;

        // DateTime.Parse follows the current culture and throws on a string it cannot read, before
        // any widget text is set.
        DateTime date = DateTime.Parse(properties.brainstormDate);
        brainstormName.text = properties.name;
        dateText.text = date.ToString("dd-MM-yyyy");
        hourText.text = date.ToString("HH:mm");
        organisatorName.text = properties.organisatorName;

        // Each marker compares against one enum value, so a defined status shows exactly one
        // marker.
        wait.SetActive(status == BrainstormStatus.Wait);
        started.SetActive(status == BrainstormStatus.Started);
        paused.SetActive(status == BrainstormStatus.Paused);
        cancel.SetActive(status == BrainstormStatus.Cancel);

        SetImageBackground(properties.imageID);
    }

    /// <summary>
    /// Download the brainstorm photo, shown when it arrives (LobbyManager.DownloadUnsplashPhoto)
    /// </summary>
    public void SetImageBackground(string imageID)
    {
        // An empty or whitespace id keeps the current image and queues nothing.
        if (string.IsNullOrWhiteSpace(imageID)) return;

        // The pair goes into the shared static list before the download starts, so the arriving
        // photo can be matched to this widget by id.
        GalleryExampleScript.brainstormAndImageID.Add((imageID, this));
        GalleryExampleScript.brainstormNumber++;
        LobbyManager.DownloadUnsplashPhoto(new UnsplashPhoto { id = imageID });
    }

    // Select the brainstorm : details, participants and comments
    public void OnPointerClick(PointerEventData eventData)
    {
        // Looked up again here in case a click arrives before Start has set the reference.
        if (!lobbyManager) lobbyManager = FindFirstObjectByType<LobbyManager>();

        lobbyManager.brainstormCommentsManager.ClickOnBrainstorm(properties.code, gameObject);
        lobbyManager.brainstormOptionsManager.SetBrainstormInfoRef(this);

        // Any platform string other than exactly "Mobile" takes the desktop path.
        if (lobbyManager.wsClient.plateforme == "Mobile")
            lobbyManager.UpdateManagerOnLobbyMobile(this);
        else
            lobbyManager.UpdateBrainstormRightPanel(this);
    }
}
