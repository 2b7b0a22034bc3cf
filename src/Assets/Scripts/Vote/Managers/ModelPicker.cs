/*
 * Collects the settings for a new vote room (model, vote type, timer and title) and sends the
 * request that opens it. ChangeModel records the chosen model and unlocks validation, while
 * UnselectButtons clears the other model buttons. ValidModel stores the vote type, derives the
 * timer from it, opens the room and then joins the vote. That order matters because both the timer
 * and the request depend on the type.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ModelPicker : MonoBehaviour
{
    public List<GameObject> models = new List<GameObject>();

    public GameObject modelImg;

    public Button validateButton;
    public Button cancelButton;

    public VoteManager voteManager;

    private VoteModelType actualModelType;

    public TMP_Dropdown TypeDd;
    public TMP_Dropdown TimerDd;

    public TMP_InputField titleInput;

    public SubjectSelector subjectSelector;

    public FlexibleAnimationController animationController;

    public Color greenColor;

    public void ChangeModel(Sprite sprite, VoteModelType type)
    {
        validateButton.interactable = true;
        // Turns on the second LightDarkObject under the validate button, so the button needs at
        // least two of them.
        validateButton.transform.GetComponentsInChildren<LightDarkObject>()[1].enabled = true;
        validateButton.transform.GetComponentInChildren<TextMeshProUGUI>().color = greenColor;
        modelImg.GetComponent<Image>().sprite = sprite;
        actualModelType = type;
    }

    public void UnselectButtons(GameObject modelPressed)
    {
        foreach (GameObject model in models)
        {
            if (model != modelPressed)
            {
                model.GetComponent<Model>().UnselectModel();
            }
        }
    }

    /// <summary>
    /// The vote type must be stored before GetTimerDuration reads it and before OpenVoteRoom sends
    /// it.
    /// </summary>
    public void ValidModel()
    {
        voteManager.voteManagerData.voteType = GetTypeVoteSelected();

        voteManager.votePanel.timerDuration = GetTimerDuration(voteManager.voteManagerData.voteType);

        OpenVoteRoom(voteManager.voteManagerData.voteType, actualModelType, voteManager.votePanel.timerDuration);

        voteManager.votePhase.JoinVote();
    }

    public void CancelModel()
    {
        voteManager.animationControllerBackground.SetAnimationState(false, voteManager.SetStatePlayerMovement);
    }

    public VoteType GetTypeVoteSelected()
    {
        // The dropdown index is cast directly, so the option order must match the VoteType values.
        return (VoteType)TypeDd.value;
    }
    public int GetTimerDuration(VoteType type)
    {
        // Builds the number from every digit in the option text, in order: "30 sec" gives 30,
        // while an option with no digits leaves an empty string that int.Parse rejects.
        string numberString = string.Empty;

        string valueSelected = TimerDd.options[TimerDd.value].text;

        for (int i = 0; i < valueSelected.Length; i++)
        {
            char currentChar = valueSelected[i];

            if (char.IsDigit(currentChar))
            {
                numberString += currentChar;
            }
        }

        switch (type)
        {
            case VoteType.OBO:
                return int.Parse(numberString);
            case VoteType.ALL:
                // For ALL, the per-subject time is multiplied by the subject count, so 30 with 4
                // subjects gives 120; any other type falls back to 10.
                return int.Parse(numberString) * voteManager.voteManagerData.subjects.Count;
            default:
                return 10;
        }
    }

    public void OpenVoteRoom(VoteType voteType, VoteModelType modelType, int timerMax)
    {
        voteManager.voteManagerData.SetModelVote(modelType);
        voteManager.voteManagerData.SetTypeVote(voteType);

        // An empty title is sent as "No title", and the vote type travels as its enum name.
        OpenRoomProperties openRoom = new OpenRoomProperties()
        {
            voteType = voteType.ToString(),
            modelType = modelType,
            subjects = voteManager.voteManagerData.subjects,
            timerMax = timerMax,
            idVoteViewer = voteManager.voteManagerData.idVoteViewer,
            title = titleInput.text == "" ? "No title" : titleInput.text,
        };

        // Cleared after the request is built, so the next room starts with an empty title field.
        titleInput.text = string.Empty;

        voteManager.voteTool.ChangeMode(VoteTool.Mode.Cancel, openRoom.title);

        // Serialised with JsonUtility and sent under the openRoomVote action.
        voteManager.wsClient.CreateRequest("openRoomVote", JsonUtility.ToJson(openRoom));
    }
}
