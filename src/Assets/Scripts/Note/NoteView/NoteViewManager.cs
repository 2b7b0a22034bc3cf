/*
 * Keeps a list view of notes in step with noteViewNotesList. While the view is open, each note
 * either refreshes its existing UI element or gets a new one from the prefab, stored by note id in
 * createdNotesDict. Each element links back to this manager so clicks reach NoteViewOptions, and
 * on Desktop hovering also opens the options. Updates and removals keep the data list and the
 * element dictionary in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NoteViewManager : MonoBehaviour
{
    [SerializeField] private GameObject noteViewPrefab;
    [SerializeField] private Transform noteViewsParent;
    [SerializeField] private ColorConverter colorConverter;
    [SerializeField] private NoteViewOptions noteViewOptions;

    [SerializeField] private FlexibleAnimationController flexibleAnimationController;
    public List<NewNoteProperties> noteViewNotesList = new List<NewNoteProperties>();
    /// <summary>
    /// Note id to its instantiated element; a note whose id is already here is refreshed rather
    /// than created a second time.
    /// </summary>
    private Dictionary<string, Transform> createdNotesDict = new Dictionary<string, Transform>();

    [SerializeField] private NewNoteSystemManager noteSystemManager;

    public void UpdateNoteViewState()
    {
        // Nothing is built while GetAnimationState returns false, so elements are only created or
        // refreshed while the view is open.
        if (flexibleAnimationController.GetAnimationState())
        {
            foreach (NewNoteProperties newNoteProperties in noteViewNotesList)
            {
                if (UpdateNoteInViewOpen(newNoteProperties))
                {
                    continue;
                }

                var noteObject = Instantiate(noteViewPrefab, noteViewsParent);

                NoteGestion noteGestion = noteObject.GetComponent<NoteGestion>();
                UiNotesObject actualNoteObject = noteObject.GetComponent<UiNotesObject>();

                noteGestion.note = newNoteProperties;
                noteGestion.SetNoteViewManager(this);
                noteGestion.uiNotesObject = actualNoteObject;

                EventTrigger trigger = noteObject.GetComponent<EventTrigger>();
                var plateforme = noteSystemManager.gameManager.plateforme;

                // The hover listener is added only when the platform string is exactly "Desktop";
                // other platforms rely on the click path through NoteGestion.
                if (plateforme == "Desktop")
                {
                    EventTrigger.Entry entry = new EventTrigger.Entry
                    {
                        eventID = EventTriggerType.PointerEnter
                    };
                    // actualNoteObject is declared inside the loop, so each listener captures its
                    // own element.
                    entry.callback.AddListener((data) => { noteViewOptions.EnableOptions(actualNoteObject); });
                    trigger.triggers.Add(entry);
                }

                createdNotesDict[newNoteProperties.id] = noteObject.transform;

                // shapeIndex indexes noteShapes directly and must be within its range.
                actualNoteObject.noteShape.sprite = noteSystemManager.noteShapes[newNoteProperties.shapeIndex];
                actualNoteObject.noteShape.color = colorConverter.StringToColor(newNoteProperties.color);
                actualNoteObject.noteTMP.text = newNoteProperties.text;
                actualNoteObject.creatorNameTMP.text = newNoteProperties.creatorName;
                actualNoteObject.baseNoteId = newNoteProperties.id;
                var id = newNoteProperties.id.Split("#");
                // Ownership uses the same rule as NoteMovement: the id text before the first '#'
                // must equal the member id.
                actualNoteObject.isMine = noteSystemManager.gameManager.idMember == id[0];
                actualNoteObject.isVisible = newNoteProperties.isVisible;
            }
        }
    }

    /// <summary>
    /// Replaces every entry whose id matches with the given object; a note that isn't listed is not
    /// added.
    /// </summary>
    public void UpdateNoteInList(NewNoteProperties noteView) 
    {
        for (int i =0; i <noteViewNotesList.Count; i++)
        {
            if (noteViewNotesList[i].id == noteView.id)
            {
                noteViewNotesList[i] = noteView;
            }
        }
    }

    /// <summary>
    /// Returns true after refreshing an existing element's shape, color, texts and height; isMine
    /// and isVisible keep their old values. Returns false when no element exists yet.
    /// </summary>
    public bool UpdateNoteInViewOpen(NewNoteProperties noteView)
    {
        if (createdNotesDict.TryGetValue(noteView.id, out Transform note))
        {
            UiNotesObject uiNote = note.GetComponent<UiNotesObject>();

            uiNote.noteShape.sprite = noteSystemManager.noteShapes[noteView.shapeIndex];
            uiNote.noteShape.color = colorConverter.StringToColor(noteView.color);
            uiNote.noteTMP.text = noteView.text;
            uiNote.creatorNameTMP.text = noteView.creatorName;
            uiNote.noteResize.ResizeNote();
            return true;
        }

        return false;
    }

    public void RemoveNoteInList(NewNoteProperties noteView)
    {        
        // Destroys the element if one exists, then removes the given object from the data list.
        if (createdNotesDict.TryGetValue(noteView.id, out Transform note))
        {
            createdNotesDict.Remove(noteView.id);
            Destroy(note.gameObject);
        }
        noteViewNotesList.Remove(noteView);
    }

    public void ShowOptions(UiNotesObject noteObject)
    {
        noteViewOptions.EnableOptions(noteObject);
    }
}
