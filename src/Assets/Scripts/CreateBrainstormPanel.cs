/*
 * Drives a form for creating or editing a brainstorm session. It fills the form from existing
 * properties or resets it to the current time rounded up to five minutes, fetches members and
 * participants through ApiManager, and passes validation to LobbyManager. The isCreating flag, set
 * by SetModeCreation, decides whether ValidateInfo creates or updates. Start spawns member
 * selectors from whatever JSON CallbackMember has stored by then, and ReceiveParticipant can only
 * tick selectors that already exist.
 */
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Newtonsoft.Json.Linq;

public class CreateBrainstormPanel : MonoBehaviour
{

    [SerializeField]
    private Image closeImage;

    [SerializeField]
    private FlexibleAnimationController fondPanel;
    [SerializeField]
    private FlexibleAnimationController createBrainstormPanel;
    [SerializeField]
    private RectTransform fondPanelRectTransform;
    [SerializeField]
    private LobbyManager lobbyManager;

    [Header("CreateBrainstormPanel")]
    public RawImage brainstormImage;
    public TMP_InputField brainstormTheme;
    public ChooseBrainstormBkgd chooseBrainstormBkgd;
    public TMP_InputField brainstormDate;
    public TMP_Dropdown brainstormHour;
    public TMP_Dropdown brainstormMinute;

    /// <summary>
    /// Defaults to true, so ValidateInfo creates a new brainstorm unless SetModeCreation(false) was
    /// called first.
    /// </summary>
    [SerializeField] private bool isCreating = true;

    public MemberSelectorManager memberSelectorManager;
    private string jsonMembers;

    public List<BrainstormParticipantsProperties> participants = new List<BrainstormParticipantsProperties>();

#region Unsplash
    [Header("Unsplash")]
    [SerializeField]
    private GalleryExampleScript galleryExampleScript;
    [SerializeField]
    private GameObject preview;
    [SerializeField]
    private GameObject container;
    [SerializeField]
    private GameObject viewportContent;

    private void Start()
    {
        memberSelectorManager.SpawnMember(jsonMembers);
    }
    public void OpenUnsplash()
    {
        container.SetActive(true);

        // A single child is the LoadingIndicator that ResetPanel keeps, so random photos load only
        // when the gallery is empty and not again until the next reset.
        if (viewportContent.transform.childCount == 1)
        {
            galleryExampleScript.LoadRandomsPhoto();
        }

    }

#endregion
    public bool GetIsCreating()
    {
        return isCreating;
    }

    public void HidePanel()
    {
        this.gameObject.SetActive(false);
    }

    public void SetModeCreation(bool value)
    {
        isCreating = value;
    }

    public void ValidateInfo()
    {
        if (GetIsCreating())
        {
            lobbyManager.CreateBrainstormOnBDD();
        }
        else
        {
            lobbyManager.UpdateBrainstormOnBDD();
        }
    }

    public void SetData(BrainstormProperties properties)
    {

        brainstormTheme.text = properties.name;

        // Expects a value of the form year-month-day hour:minute, split on the space, dash and
        // colon, and reorders the date to day-month-year to match ResetPanel. The minute index
        // truncates, so 35 and 37 both give index 7.
        string[] date = properties.brainstormDate.Split(' ');
        string[] dateNumber = date[0].Split('-');
        string[] time = date[1].Split(':');
        brainstormDate.text = dateNumber[2] + "-" + dateNumber[1] + "-" + dateNumber[0];
        brainstormHour.value = int.Parse(time[0]);
        brainstormMinute.value = int.Parse(time[1]) / 5;

        SerializableDictionary<string, string> arg = new SerializableDictionary<string, string>() {
                {"idBrainstorm",properties.idBrainstorm.ToString()},};
        // The stored background id is one-based, while SetBackground takes a zero-based index.
        chooseBrainstormBkgd.SetBackground(properties.idBrainstormBackground-1);
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/participants.php", ReceiveParticipant, arg);

    }

    public void ReceiveParticipant(string data)
    {
        // Each array element is turned back into a string and reparsed as a JObject. The (int)
        // casts throw if a key is missing or null.
        JArray jsonObject = JArray.Parse(data);
        List<string> jsonList = new List<string>();

        foreach (JToken jsonChild in jsonObject)
        {
            string json = jsonChild.ToString();

            jsonList.Add(json);
        }

        // Clearing first keeps repeated responses from piling up duplicate participants.
        participants.Clear();

        foreach (string json in jsonList)
        {
            JObject jsonObj = JObject.Parse(json);
            BrainstormParticipantsProperties bsp = new BrainstormParticipantsProperties
            {
                idMember = (int)jsonObj["idMember"],
                lastName = jsonObj["lastname"]?.ToString(),
                firstName = jsonObj["firstname"]?.ToString(),
                idInvitationState = (int)jsonObj["idInvitationState"],
                libInvitationState = jsonObj["libInvitationState"]?.ToString(),
                idBrainstormRole = (int)jsonObj["idBrainstormRole"],
                libBrainstormRole = jsonObj["libBrainstormRole"]?.ToString(),
            };

            foreach (MemberSelector memberSelector in memberSelectorManager.memberSelectors)
            {
                if (bsp.idMember == memberSelector.idMember)
                {
                    memberSelector.toggle.isOn = true;
                    // MANAGER OR ADMIN IN THE DROPDOWN
                    if(bsp.idBrainstormRole == 3) bsp.idBrainstormRole = 0;
                    else if (bsp.idBrainstormRole == 2) bsp.idBrainstormRole = 1;
                    else bsp.idBrainstormRole = 0;
                    // The role was rewritten above, so for matched members participants holds the
                    // dropdown index instead of the server role: 2 becomes 1, and 3 or any other
                    // value becomes 0.
                    memberSelector.dropdown.value = bsp.idBrainstormRole;
                }
            }

            // Participants with no matching selector are still added, and they keep their original
            // role id.
            participants.Add(bsp);
        }

    }

    public void ResetPanel()
    {
        // Resetting happens only while the panel is hidden, so a call on a visible panel leaves
        // the form unchanged.
        if (this.gameObject.activeSelf) return;

        brainstormTheme.text = "";

        if (preview.activeSelf) preview.SetActive(false);
        galleryExampleScript.actualPhotoID = string.Empty;

        // Keeping LoadingIndicator leaves childCount at 1, which OpenUnsplash reads as an empty
        // gallery.
        for (int i = viewportContent.transform.childCount - 1; i >= 0; i--)
        {
            if (viewportContent.transform.GetChild(i).transform.name != "LoadingIndicator")
            {
                Destroy(viewportContent.transform.GetChild(i).gameObject);
            }
        }

        foreach (MemberSelector memberSelector in memberSelectorManager.memberSelectors)
        {
            memberSelector.toggle.isOn = false;
            memberSelector.dropdown.value = 0;
        }

        string date = DateTime.Now.ToString("dd-MM-yyyy");
        string hourS = DateTime.Now.ToString("HH");
        string minuteS = DateTime.Now.ToString("mm");

        brainstormDate.text = date;
        brainstormHour.value = int.Parse(hourS);
        int minutes = int.Parse(minuteS);
        // Rounds up to the next multiple of five. For example, 42 becomes (8+1)*5 = 45, which is
        // index 9. The value 57 becomes 60, which wraps to minute 0 of the next hour, and at 23:57
        // the date also moves to tomorrow while the hour wraps to 0.
        if (minutes % 5 != 0)
        {
            minutes = (minutes / 5 + 1) * 5;
            if (minutes == 60)
            {
                minutes = 0;
                if (brainstormHour.value == 23)
                {
                    brainstormDate.text = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");
                }
                brainstormHour.value = (brainstormHour.value + 1) % 24;
            }
        }
        brainstormMinute.value = minutes / 5;
        // Restores the background panel to its animation start size on each animated axis, so the
        // next opening animates from the start.
        var dimension = fondPanelRectTransform.sizeDelta;
        if (fondPanel.animateOnWidth) dimension.x = fondPanel.startWidth;
        if (fondPanel.animateOnHeight) dimension.y = fondPanel.startHeight;
        fondPanelRectTransform.sizeDelta = dimension;
    }

    public void GetMembers()
    {
        ApiManager.Instance.SendRequest("/v1/entity/members.php", CallbackMember, null);

    }

    public void CallbackMember(string json)
    {
        Debug.Log(json);
        // Start reads this stored JSON, so it only takes effect if the response arrives before
        // Start runs.
        jsonMembers = json;
    }
    public void ShowPanel()
    {
        this.gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        // Plays the background's closing animation only when its rect is wider than 495. Without a
        // createBrainstormPanel animator, the object is simply deactivated.
        if (fondPanelRectTransform.rect.width > 495)
        {
            fondPanel.SetAnimationState(false);
        }

        if (createBrainstormPanel)
            createBrainstormPanel.SetAnimationState(false);
        else
            this.gameObject.SetActive(false);
    }

    public void EnterCloseBtn()
    {
        // Turns the close icon red on hover, and ExitCloseBtn turns it back to white.
        closeImage.color = Color.red;
    }

    public void ExitCloseBtn()
    {
        closeImage.color = Color.white;
    }
}
