/*
 * Pairs a note's data with its list-view element, and ClickObject passes that element to the
 * NoteViewManager that SetNoteViewManager stored earlier.
 */
using UnityEngine;

public class NoteGestion : MonoBehaviour
{
    public NewNoteProperties note;
    public UiNotesObject uiNotesObject;

    private NoteViewManager noteViewManager;

    public void SetNoteViewManager(NoteViewManager noteViewManager)
    {
        this.noteViewManager = noteViewManager;
    }

    public void ClickObject()
    {
        noteViewManager.ShowOptions(uiNotesObject);
    }
}
