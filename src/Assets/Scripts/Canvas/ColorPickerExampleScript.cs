using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The colour picker of the note creator : its colour goes to the preview, a confirmed colour to the recent ones
/// </summary>
public class ColorPickerExampleScript : MonoBehaviour
{
    public Color color = Color.white;
    [SerializeField] private Image notePreview;
    [SerializeField] private ColorPickerSave colorPickerSave;

    public void ChooseColorButtonClick(bool saveColor)
    {
        if (saveColor) colorPickerSave.AddSaveColor(notePreview.color);
        else notePreview.color = color;
    }
}
