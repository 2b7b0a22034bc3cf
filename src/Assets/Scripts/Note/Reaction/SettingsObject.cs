/*
 * Drives a note's settings menu. Each button passes its own GameObject, and the button's name
 * picks the action. SetValue first points note, noteMovement and noteReaction at the note selected
 * in NotePanel, so one menu serves whichever note was last chosen. UpdateObjectState shows or
 * hides the modify and delete buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsObject : MonoBehaviour
{
    [SerializeField] GameObject note;
    
    [SerializeField] NotePanel notePanel;
    [SerializeField] NoteMovement noteMovement;
    [SerializeField] public NoteReaction noteReaction;
    [SerializeField] GameObject reactionBackground;
    [SerializeField] NewNoteSystemManager newNoteSystemManager;
    [SerializeField] private BoxCollider2D closeUICollider;

    [Header("Settings Object")]
    [SerializeField] GameObject modifyObject;
    [SerializeField] GameObject reactionObject;
    [SerializeField] GameObject deleteObject;

    private void Start()
    {
        newNoteSystemManager = FindObjectOfType<NewNoteSystemManager>();
    }

    private void OnEnable()
    {
        if (!closeUICollider.enabled) closeUICollider.enabled = true;
    }

    public void NoteSettingsInteraction(GameObject obj) // Ajouter une reaction
    {
        SetValue();

        switch (obj.name)
        {
            case "Modify":
                // Modify clears the editor, loads this note into it, then opens the modify panel.
                newNoteSystemManager.ResetNote(false);
                newNoteSystemManager.SetUpdateNote(noteMovement.gameObject, note.GetComponent<NoteGestion>());
                noteMovement.ModifyPanel();

                break;

            case "Delete":
                newNoteSystemManager.SetUpdateNote(noteMovement.gameObject, note.GetComponent<NoteGestion>());
                // Delete records an undo entry with action "create note", the note object and its
                // properties, then hides the note and closes this menu.
                FindFirstObjectByType<Undo_Redo>().SetUndoList(new UndoRedoProperties { action = "create note", gameObject = note, noteProperties = note.GetComponent<NoteGestion>().note });
                newNoteSystemManager.HideNote(false);

                this.gameObject.SetActive(false);

                break;

            default:

                // Any other name is treated as a reaction button: its Image sprite is the
                // reaction. It is toggled for the local member on NewNoteSystemManager's
                // noteReaction rather than on the one set by SetValue.
                List<string> itself = new List<string>();
                noteReaction = newNoteSystemManager.noteReaction;
                itself.Add(noteReaction.client.gameManager.idMember);
                noteReaction.NewLocalReaction(obj.GetComponent<Image>().sprite, itself, false);
                break;
        }
    }

    public void UpdateObjectState(bool modify, bool delete)
    {
        modifyObject.SetActive(modify);
        deleteObject.SetActive(delete);
    }

    public void SetValue()
    {
        if(notePanel.actualNote) note = notePanel.actualNote; // Requis si le bouton est trigger par un autre object

        if (note)
        {
            noteMovement = note.GetComponent<NoteMovement>();
            noteReaction = note.GetComponentInChildren<NoteReaction>();
        }
    }
}
