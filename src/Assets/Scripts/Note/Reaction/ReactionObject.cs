/*
 * Handles presses on one reaction object. Releasing within 0.2 seconds toggles the local member on
 * this reaction, and holding past 0.75 seconds opens the reaction panel with the users who gave
 * it. OnMouseDown resets the timer and points the shared NotePanel at this object's note before
 * either path runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ReactionObject : MonoBehaviour
{
    NotePanel notePanel;
    NoteReaction noteReaction;
    [SerializeField] SpriteRenderer reactionSpriteRenderer;
    public ReactionProperties reactionProperties;
    private float timer;
    private bool canOpen;

    void Start()
    {
        notePanel = FindObjectOfType<NotePanel>();
        noteReaction = GetComponentInParent<NoteReaction>();
    }
    private void OnMouseDown()
    {
        timer = 0;
        canOpen = true;
        notePanel.actualNote = noteReaction.GetComponentInParent<NoteGestion>().gameObject;
        notePanel.WorldAnchor = notePanel.actualNote.GetComponent<NoteMovement>().settingsAnchor.transform;
    }

    void OnMouseDrag()
    {
        timer += Time.deltaTime;

        // canOpen lets the panel open only once per hold. If the panel is already open, the
        // previous user rows are removed before the new ones are added.
        if(timer > 0.75 && canOpen)
        {
            canOpen = false;
            if (!notePanel.reactionPanel.activeSelf)
            {
                notePanel.reactionPanel.SetActive(true); 
            }
            else
            {
                notePanel.reactionUserList.RemoveReactionUserList();
            }

            notePanel.WorldAnchor = notePanel.actualNote.GetComponent<NoteMovement>().settingsAnchor.transform;
            notePanel.reactionUserList.AddReactionUserList(reactionProperties.usersId, reactionProperties.reactionIndex);
           notePanel.UpdatePositionPanel();
        }
    }

    void OnMouseUp()
    {
        if(timer < 0.2)
        {
            List<string> itself = new List<string>();
            itself.Add(noteReaction.client.gameManager.idMember);
            noteReaction.NewLocalReaction(reactionSpriteRenderer.sprite, itself, false);
        }
    }
}
