/*
 * Shows an options popup beside a list-view note element and runs its two actions: toggling the
 * note's visibility and centering the main camera on the note. EnableOptions stores the element in
 * actualUiNotes. ShowHideNote and ReplaceCameraOnNote then look up the note data in
 * NoteViewManager's list by that element's baseNoteId, so EnableOptions has to run before either
 * action.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NoteViewOptions : MonoBehaviour
{
    [SerializeField] private GameObject showHideOption;
    [SerializeField] private GameObject goToOption;
    [SerializeField] private TextMeshProUGUI showHideTMP;
    [SerializeField] private List<GameObject> showHideSprites;
    [SerializeField] private NewNoteSystemManager noteSystemManager;
    [SerializeField] private NoteViewManager noteViewManager;

    private UiNotesObject actualUiNotes;

    [SerializeField] private Camera mainCamera;
    [SerializeField] private CameraController cameraController;

    public void EnableOptions(UiNotesObject uiNote)
    {
        // Opening the options for the element already shown closes the popup and forgets the
        // element.
        if (actualUiNotes && uiNote.gameObject == actualUiNotes.gameObject)
        {
            showHideOption.SetActive(false);
            goToOption.SetActive(false);
            actualUiNotes = null;
            return;
        }

        // Only the user's own notes get the show/hide option; the go-to option is always offered.
        showHideOption.SetActive(uiNote.isMine);
        if (uiNote.isMine)
        {
            showHideTMP.text = uiNote.isVisible == true? "Hide note" : "Show note";
            showHideSprites[0].SetActive(uiNote.isVisible);
            showHideSprites[1].SetActive(!uiNote.isVisible);
        }
        goToOption.SetActive(true);

        // Moving to the last sibling draws the popup above the other UI elements under the same
        // parent.
        transform.SetAsLastSibling();

        RectTransform rt = gameObject.transform.GetComponent<RectTransform>();

        rt.transform.position = uiNote.pin.position; 
        actualUiNotes = uiNote;
    }

    public void ShowHideNote()
    {
        var noteView = noteViewManager.noteViewNotesList.Find(note => note.id == actualUiNotes.baseNoteId);

        noteView.isVisible = !noteView.isVisible;

        // The first sprite is active when the note was visible, so this branch hides it through
        // the manager; isVisible was already flipped above.
        if(showHideSprites[0].activeSelf)
        {
            noteSystemManager.localNoteProperties = noteView;

            if(noteSystemManager.notesDictionary.TryGetValue(noteView.id, out GameObject noteGameObject))
            {
                noteSystemManager.localNoteToUpdate = noteGameObject;
                noteSystemManager.HideNote(false);
            }
        }
        else
        {
            // A hidden note is created again in the world from the list data and broadcast as
            // "show note" with the whole note serialized by JsonUtility.
            noteSystemManager.receivedNoteProperties = noteView;
            noteSystemManager.CreateNote(true);

            var json = new JObject{
                {"id",noteView.id},
                {"isVisible", true}
            };

            noteViewManager.UpdateNoteInList(noteView);

            UserLogManager.Instance.AddLog("show note " + noteView.id);
            noteSystemManager.SendNote("show note", JsonUtility.ToJson(noteView));
        }

        // The element's own flag and the popup labels are flipped so they match the data.
        actualUiNotes.isVisible = !actualUiNotes.isVisible;

        showHideTMP.text = actualUiNotes.isVisible == true ? "Hide note" : "Show note";
        showHideSprites[0].SetActive(actualUiNotes.isVisible);
        showHideSprites[1].SetActive(!actualUiNotes.isVisible);

    }

    public void ReplaceCameraOnNote()
    {
        var noteView = noteViewManager.noteViewNotesList.Find(note => note.id == actualUiNotes.baseNoteId);

        // A note with a parentId stores its position relative to its parent, so it is converted to
        // world space through the parent, and only when the note's object is found in
        // notesDictionary.
        if (!string.IsNullOrEmpty(noteView.parentId))
        {
            if (noteSystemManager.notesDictionary.TryGetValue(noteView.id, out GameObject noteGameObject))
            {
                Vector3 worldPosition = noteGameObject.transform.parent.TransformPoint(noteView.position);
                mainCamera.transform.position = new Vector3(worldPosition.x, worldPosition.y, mainCamera.transform.position.z);
            }
        }
        else
        {
            mainCamera.transform.position = new Vector3(noteView.position.x, noteView.position.y, mainCamera.transform.position.z);
        }
        // The camera keeps its z, and the final position is passed through the controller's clamp.
        mainCamera.transform.position = cameraController.ClampCamera(mainCamera.transform.position);
    }
}
