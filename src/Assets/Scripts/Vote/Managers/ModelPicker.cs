using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class Model : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    public VoteModelType modelType;
    private bool isModelSelected = false;
    public Sprite modelImage;
    public Image button;
    public TextMeshProUGUI text;
    public ModelPicker modelPicker;
    public LightDarkObjectState lightDarkObject;
    public LightDarkObjectState textLightDark;

    private void Start()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        HandleClick(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        HandleClick(eventData);
    }

    private void HandleClick(PointerEventData eventData)
    {
        Vector2 localCursor;
        RectTransform rectTransform = GetComponent<RectTransform>();

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localCursor))
        {
            SelectModel();
            modelPicker.ChangeModel(modelImage, modelType);
            modelPicker.UnselectButtons(gameObject);
        }
    }

    public void SelectModel()
    {
        isModelSelected = true;
        lightDarkObject.SetState(true);
        textLightDark.SetState(true);
        button.color = lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetSecondLightColor() : lightDarkObject.GetSecondDarkColor();
        text.color = textLightDark.GetCurrentMode() == 0 ? textLightDark.GetSecondLightColor() : textLightDark.GetSecondDarkColor();
    }

    public void UnselectModel()
    {
        isModelSelected = false;
        lightDarkObject.SetState(false);
        textLightDark.SetState(false);
        button.color = lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetLightColor() : lightDarkObject.GetDarkColor();
        text.color = textLightDark.GetCurrentMode() == 0 ? textLightDark.GetLightColor() : textLightDark.GetDarkColor();
    }

    public void ChangeColor()
    {
        if(isModelSelected) {
            button.color = lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetSecondLightColor() : lightDarkObject.GetSecondDarkColor();
            text.color = textLightDark.GetCurrentMode() == 0 ? textLightDark.GetSecondLightColor() : textLightDark.GetSecondDarkColor();
        } else {
            button.color = lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetLightColor() : lightDarkObject.GetDarkColor();
            text.color = textLightDark.GetCurrentMode() == 0 ? textLightDark.GetLightColor() : textLightDark.GetDarkColor();
        }
    }
}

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
        return (VoteType)TypeDd.value;
    }
    public int GetTimerDuration(VoteType type)
    {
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
                return int.Parse(numberString) * voteManager.voteManagerData.subjects.Count;
            default:
                return 10;
        }
    }

    public void OpenVoteRoom(VoteType voteType, VoteModelType modelType, int timerMax)
    {
        voteManager.voteManagerData.SetModelVote(modelType);
        voteManager.voteManagerData.SetTypeVote(voteType);

        OpenRoomProperties openRoom = new OpenRoomProperties()
        {
            voteType = voteType.ToString(),
            modelType = modelType,
            subjects = voteManager.voteManagerData.subjects,
            timerMax = timerMax,
            idVoteViewer = voteManager.voteManagerData.idVoteViewer,
            title = titleInput.text == "" ? "No title" : titleInput.text,
        };

        titleInput.text = string.Empty;

        voteManager.voteTool.ChangeMode(VoteTool.Mode.Cancel, openRoom.title);

        voteManager.wsClient.CreateRequest("openRoomVote", JsonUtility.ToJson(openRoom));
    }
}
