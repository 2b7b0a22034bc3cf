/*
 * Opens and closes the note creation panel. OpenPanel resets the preview and blocks camera
 * interaction. Confirm hands the preview colour and anonymity switch to NewNoteSystemManager and
 * confirms the note with "create". It then closes the panel, restores camera interaction and hides
 * the peel effect through NoteEffect.PublishWithButton.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CreatorNote : MonoBehaviour
{
    public Button confirmBtn;
    public NewNoteSystemManager newNoteSystemManager;
    public GameObject switchAnonym;
    public ColorPickerExampleScript colorPicker;
    public NoteEffect noteEffect;
    public CameraController cameraController;
    public Image notePreview;
    public Image notePreviewBack;
    public Image notePreviewBackMask;
    public TMP_InputField noteText;
    
    public void OpenPanel(){
        Reset();
        cameraController.SetCanInteract(false);
        this.gameObject.SetActive(true);
    }

    public void ClosePanel(){
        this.gameObject.SetActive(false);
    }

    public void Confirm(){
        // The button is left non-interactable after confirming, so a second click cannot submit
        // again until something re-enables it.
        confirmBtn.interactable = false;

        //Send data
        newNoteSystemManager.NewColor(notePreview);
        // Colour and anonymity state are handed to the manager before ConfirmNote is called.
        newNoteSystemManager.NewAnonymeState(switchAnonym);

        //Confirm note
        newNoteSystemManager.ConfirmNote("create");
        colorPicker.ChooseColorButtonClick(true);

        //Close interface
        ClosePanel();
        cameraController.SetCanInteract(true);

        //Send note to be visualise with animation
        noteEffect.PublishWithButton();
    }

    /// <summary>
    /// Resets the preview to white and shape 0 and clears the text. noteShapes must hold at least
    /// one sprite.
    /// </summary>
    public void Reset()
    {
        notePreview.color = Color.white;
        notePreview.sprite = newNoteSystemManager.noteShapes[0];
        notePreviewBack.sprite = newNoteSystemManager.noteShapes[0];
        notePreviewBackMask.sprite = newNoteSystemManager.noteShapes[0];
        noteText.text = "";
    }
}
