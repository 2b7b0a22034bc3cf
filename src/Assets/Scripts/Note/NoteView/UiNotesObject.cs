/*
 * Holds the parts and state of one list-view note element; NoteViewManager fills it in and
 * NoteViewOptions reads it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiNotesObject : MonoBehaviour
{
    public Image noteShape;
    public TextMeshProUGUI noteTMP, creatorNameTMP;
    public ResizeUiNote noteResize;
    public Transform pin;

    public string baseNoteId;

    public bool isMine;
    public bool isVisible;
}
