/*
 * Keeps two stacks of note edits, undo and redo, and replays the newest entry of one through the
 * note system manager while pushing its inverse onto the other. Each entry's action says what to
 * perform when it is replayed: "create note" rebuilds a note from its stored properties, "update
 * note" reapplies stored properties, and "destroy note" hides the note. A short cooldown coroutine
 * blocks repeated calls, so one key press or button tap cannot replay several entries. Entries
 * hold GameObject references, so a rebuilt note is re-linked in both stacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Undo_Redo : MonoBehaviour
{
    /// <summary>
    /// Undo/Redo Stacks
    /// </summary>
    [SerializeField][Header("Undo Lists")] private List<UndoRedoProperties> undoList;
    [SerializeField][Header("Redo Lists")] private List<UndoRedoProperties> redoList;

    //Undo / Redo Refacto: actual list is determined by if we're undoing or redoing
    private List<UndoRedoProperties> actualList;

    /// <summary>
    /// True from the start of a replay until the 0.3 second cooldown ends; while true, UndoRedo
    /// ignores calls.
    /// </summary>
    private bool undoRedoPerformed;


    //Refacto: Undo Redo & Undo_Redo
    [SerializeField]
    [Header("note manager")]
    NewNoteSystemManager noteSystemManager;
    /// <summary>
    /// The NoteGestion of the entry being replayed, used to capture the note state that goes into
    /// the inverse entry.
    /// </summary>
    NoteGestion tempNoteGestion;


    public void SetUndoList(UndoRedoProperties objet)
    {
        // An empty list is swapped for a fresh one before adding; a list that already has entries
        // is appended to.
        if (undoList.Count == 0) { undoList = new List<UndoRedoProperties>(); }

        undoList.Add(objet);
    }

    public void SetRedoList(UndoRedoProperties objet)
    {
        if (redoList.Count == 0) { redoList = new List<UndoRedoProperties>(); }

        redoList.Add(objet);
    }

    public void UndoRedo(bool fromUndo)
    {

            // Calls made during the cooldown do nothing, not even the note reset below.
            if (!undoRedoPerformed)
            {
                //Refacto: New note system
                noteSystemManager.ResetNote(false);

                // Undo pops from undoList and pushes the inverse onto redoList; redo does the
                // reverse.
                actualList = fromUndo == true ? actualList = undoList : actualList = redoList;

                undoRedoPerformed = true;

                if (actualList.Count > 0)
                {
                    UndoRedoProperties tempUndoRedoList = new UndoRedoProperties();

                    //Refacto: New note system
                    if (actualList[actualList.Count - 1].gameObject)
                        tempNoteGestion = actualList[actualList.Count - 1].gameObject.GetComponent<NoteGestion>();

                    // The newest entry (the last index) is handled, so the lists act as stacks.
                    switch (actualList[actualList.Count - 1].action)
                    {
                        case "create note":
                            tempUndoRedoList.action = "destroy note";

                            // Loads the stored properties and drops any view entry with the same
                            // id before creating, so the rebuilt note is not listed twice.
                            noteSystemManager.SetNewNoteProperties(actualList[actualList.Count - 1].noteProperties, true);
                            noteSystemManager.noteViewManager.RemoveNoteInList(noteSystemManager.noteViewManager.noteViewNotesList.Find(note => note.id == actualList[actualList.Count - 1].noteProperties.id));
                            noteSystemManager.CreateNote(true);
                            GameObject createdNote = noteSystemManager.notesDictionary[actualList[actualList.Count - 1].noteProperties.id];
                            // The old GameObject is gone, so every entry in both stacks that held
                            // it now points at the new note. Without this, later replays of those
                            // entries would reach a destroyed object.
                            undoList.Concat(redoList).Where(undoRedo => ReferenceEquals(undoRedo.gameObject, actualList[actualList.Count - 1].gameObject)).ToList().ForEach(undoRedo => undoRedo.gameObject = createdNote);
                            tempNoteGestion = createdNote.GetComponent<NoteGestion>();
                            noteSystemManager.SendNote("create note", JsonUtility.ToJson(actualList[actualList.Count - 1].noteProperties));
                            break;
                        case "update note":
                            tempUndoRedoList.action = "update note";

                            // The current state is captured before the stored properties are
                            // applied, so the inverse entry can restore what is being overwritten.
                            tempUndoRedoList.noteProperties = noteSystemManager.GetNewNoteProperties(tempNoteGestion.note);
                            noteSystemManager.SetUpdateNote(actualList[actualList.Count - 1].gameObject, tempNoteGestion);
                            noteSystemManager.SetNotePropertiesFromUpdate(JsonUtility.ToJson(actualList[actualList.Count - 1].noteProperties), false);
                            noteSystemManager.SendNote("update note", JsonUtility.ToJson(actualList[actualList.Count - 1].noteProperties));
                            break;
                        case "destroy note":
                            tempUndoRedoList.action = "create note";

                            noteSystemManager.SetUpdateNote(actualList[actualList.Count - 1].gameObject, tempNoteGestion);
                            noteSystemManager.HideNote(false);
                            break;
                        default:
                            Debug.Log("action  "+ actualList[actualList.Count - 1].action+ " not found");
                        UserLogManager.Instance.AddLog("Action not recognized : " + actualList[actualList.Count - 1].action);
                            break;
                    }

                    tempUndoRedoList.gameObject = actualList[actualList.Count - 1].gameObject;

                    //Refacto: New note system
                    if (tempUndoRedoList.action != "update note" && tempUndoRedoList.action != "")
                    {
                        tempUndoRedoList.noteProperties = tempNoteGestion.note;
                    }

                    // Entries with an empty action are not pushed onto the other stack, but the
                    // handled entry is still popped below.
                    if (tempUndoRedoList.action != "")
                    {
                        if (fromUndo)
                            SetRedoList(tempUndoRedoList);
                        else
                            SetUndoList(tempUndoRedoList);
                    }

                   // Pops the entry that was just handled.
                   actualList.Remove(actualList[actualList.Count - 1]);
                }
                
                // The cooldown starts whether or not the stack had an entry.
                StartCoroutine(SetUndoRedoBool());
            }
        
            
    }



    private IEnumerator SetUndoRedoBool()
    {
        bool tempUndoRedoBool = true;
        // Replays are blocked for 0.3 seconds, then the flag is cleared.
        yield return new WaitForSeconds(0.3f);
        tempUndoRedoBool = false;

        undoRedoPerformed = tempUndoRedoBool;
    }


}
