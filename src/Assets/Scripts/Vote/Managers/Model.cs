/*
 * A vote-model button. A pointer down or click on it selects it, sends its sprite and type to
 * ModelPicker and asks the picker to unselect the other buttons. Colours come from two
 * LightDarkObjectState objects, one for the button and one for the text, where mode 0 uses the
 * light colours and any other mode the dark ones. Selection uses the "second" colours and
 * unselection uses the plain ones.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class Model : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    public VoteModelType modelType;
    /// <summary>
    /// Remembers the selection so ChangeColor can pick the matching colour set.
    /// </summary>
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
        // Both down and click call HandleClick, so one press and release selects twice; the second
        // call sets the same state again.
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

        // True when the screen point projects onto the rectangle's plane through the press camera.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localCursor))
        {
            SelectModel();
            modelPicker.ChangeModel(modelImage, modelType);
            // The picker is given this object so it can unselect every other model button.
            modelPicker.UnselectButtons(gameObject);
        }
    }

    public void SelectModel()
    {
        isModelSelected = true;
        // The states are set before the colours are read, so the colour objects hold the selected
        // flag too.
        lightDarkObject.SetState(true);
        textLightDark.SetState(true);
        // Mode 0 takes the second light colour, and any other mode takes the second dark colour.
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
        // Recomputes both colours from the current mode and the stored selection without changing
        // either state.
        if(isModelSelected) {
            button.color = lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetSecondLightColor() : lightDarkObject.GetSecondDarkColor();
            text.color = textLightDark.GetCurrentMode() == 0 ? textLightDark.GetSecondLightColor() : textLightDark.GetSecondDarkColor();
        } else {
            button.color = lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetLightColor() : lightDarkObject.GetDarkColor();
            text.color = textLightDark.GetCurrentMode() == 0 ? textLightDark.GetLightColor() : textLightDark.GetDarkColor();
        }
    }
}
