/*
 * Tracks which notes the user picks as vote subjects while selection mode is on. Turning the mode
 * on locks the validate button until a note is added. Turning it off resets each picked note's
 * visual state and empties the selection. SetSubjectsFromSelection turns the picked notes into
 * subjects on the shared vote data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubjectSelector : MonoBehaviour
{
    public bool isSelectionSubject = false;
    private GameManager gameManager;
    private FlexibleAnimationController animationController;
    public VoteManager_Data voteManagerData;
    public GameObject selectSubjectBorder;
    /// <summary>
    /// Notes in the order they were picked, which becomes the subject id order.
    /// </summary>
    private List<NoteGestion> noteSelected = new List<NoteGestion>();

    [Header("Buttons")]
    public Button validateBtn;

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();

        animationController = selectSubjectBorder.GetComponent<FlexibleAnimationController>();
    }

    public void ToggleSelectSubject(bool state)
    {
        isSelectionSubject = state;

        animationController.SetAnimationState(state);

        if(state)
        {
            validateBtn.interactable = false;
        }

        else
        {
            // Leaving selection mode also clears each note's selected flag and hides its border.
            foreach (NoteGestion note in noteSelected)
            {
                NoteMovement noteMovement = note.GetComponent<NoteMovement>();
                noteMovement.SetSelectSubject(false);
                noteMovement.SetAlphaBorder(0);
            }
            noteSelected.Clear();
        }

    }

    public void AddNoteSelected(NoteGestion note)
    {
        noteSelected.Add(note);
        validateBtn.interactable = true;
    }

    public void RemoveNoteSelected(NoteGestion note)
    {
        noteSelected.Remove(note);

        // Validation is locked again only when the last note is removed.
        if(noteSelected.Count == 0)
            validateBtn.interactable = false;
    }

    public void SetSubjectsFromSelection()
    {
        List<Subject> subjects = new List<Subject>();

        int count = 0;
        foreach (NoteGestion note in noteSelected)
        {

            Subject subject = new Subject();

            // Ids are positions in the selection starting at zero: three picked notes become
            // subjects 0, 1 and 2, each named after its note text.
            subject.id = (count);
            subject.name = note.note.text;
            subjects.Add(subject);

            count++;
        }
        voteManagerData.SetSubject(subjects);
    }
}
