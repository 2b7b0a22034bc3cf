/*
 * Handles mouse interaction with one note in the world. On press it works out the local user's
 * rights, opens the note settings panel and records the grab offset. On drag it moves the note,
 * rounds its position and sends "update note" through NewNoteSystemManager when the position has
 * changed enough. On release it settles depth and section membership and sends "release note".
 * While the note is multi-selected, all three mouse events go to MultipleNoteMovementManager
 * instead. 2D triggers track the notes it overlaps so its z can stay just below the lowest z among
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NoteMovement : MonoBehaviour
{
    public GameManager gameManager;

    /// <summary>
    /// Offset from the note's position to the cursor's world point, taken at press so the note
    /// keeps its grab point while dragged instead of snapping its origin to the cursor.
    /// </summary>
    private Vector2 difference = Vector2.zero;
    private Camera cam;

    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject mask;
    public Transform settingsAnchor;

    private NotePanel notePanel;
    public SpriteRenderer noteBorder;

    private GameObject modifyNotePanel;
    private Image colorModifyCanvas;
    private TMP_InputField modifyPanelText;
    private NoteGestion noteGestion;
    private ColorConverter colorConverter;


    private NewNoteSystemManager newNoteSystemManager;
    private MultipleNoteMovementManager multipleNoteMovementManager;
    private SubjectSelector subjectSelector;

    public SectionObject actualSectionObject;
    public SectionObject switchingSectionObject;

    private CameraController cameraController;

    /// <summary>
    /// Set when a press starts over UI; drag then does nothing, and release clears it and exits.
    /// </summary>
    private bool isOnUi = false;
    /// <summary>
    /// Accumulates Time.deltaTime over drag frames only; release treats less than 0.1 s as a click
    /// for subject voting, and a normal release sets it back to zero.
    /// </summary>
    private float clickDuration;

    /// <summary>
    /// The z the note is held at while dragged: 0 when free, lowered by CheckObjectWithMinZAxis
    /// when it overlaps other notes, and set to -0.0001 inside a section once its last overlap
    /// ends.
    /// </summary>
    public float actualZAxis;
    private bool onAnotherNote;
    /// <summary>
    /// Notes currently inside this note's trigger, added and removed by OnTriggerEnter2D and
    /// OnTriggerExit2D.
    /// </summary>
    [SerializeField] private List<GameObject> collidingObjects;

    /// <summary>
    /// Gates dragging and release handling; CheckIfNoteIsMine recomputes it on every press.
    /// </summary>
    public bool noteIsMine;
    public bool canMove;
    public bool canUpdate;
    public bool canDelete;
    public bool canVote;
    /// <summary>
    /// True for the first second after Awake, so overlaps found while the note is being placed also
    /// push its z down.
    /// </summary>
    public bool noteJustCreated;
    public bool endMultiSelected;
    public bool noteMultiSelected;
    public bool noteInSection;
    public bool noteLeavingSection;

    /// <summary>
    /// Toggled by short clicks while subject selection is on, and mirrored by the border alpha.
    /// </summary>
    private bool isSelectedSubject = false;

    private void Awake()
    {
        cam = Camera.main;
        noteJustCreated = true;
        noteMultiSelected = false;

        notePanel = FindFirstObjectByType<NotePanel>();
        collidingObjects = new List<GameObject>();

        gameManager = FindFirstObjectByType<GameManager>();
        colorConverter = FindFirstObjectByType<ColorConverter>();
        noteGestion = gameObject.GetComponent<NoteGestion>();
        newNoteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();
        modifyNotePanel = FindFirstObjectByType<PanelInformation>().panelModifierNote;
        multipleNoteMovementManager = FindFirstObjectByType<MultipleNoteMovementManager>();
        subjectSelector = FindFirstObjectByType<SubjectSelector>();
        cameraController = FindFirstObjectByType<CameraController>();

        // Clears noteJustCreated after one second.
        StartCoroutine(WaitForNoteCreation());
    }

    private void CheckIfNoteIsMine()
    {
        // A note someone is already dragging grants no rights.
        if (noteGestion.note.isPicked)
        {
            noteIsMine = false;
            return;
        }

        // The text before the first '#' in the id is compared with the member id; for example id
        // "u1#7" with idMember "u1" makes this user the creator.
        var stringDivision = noteGestion.note.id.Split('#');

        // The creator, when the camera allows interaction, also gets update and delete; a role
        // with move permission only gets ownership on this path, and its other rights come from
        // the role flags below.
        if (gameManager.idMember == stringDivision[0] && cameraController.GetCanInteract())
        {
            noteIsMine = canUpdate = canDelete = true;
        }
        else if (gameManager.userRole != null && gameManager.userRole.move)
        {
            noteIsMine = true;
        }
        else
        {
            noteIsMine = false;
            return;
        }

        // Role flags only add rights; nothing in this method clears a right that was set earlier.
        if (gameManager.userRole != null)
        {
            if (gameManager.userRole.modification) canUpdate = true;
            if (gameManager.userRole.move) canMove = true;
            if (gameManager.userRole.delete) canDelete = true;
            if (gameManager.userRole.vote) canVote = true;
        }
    }

    private void OnMouseDown()
    {
        // A press over UI is flagged and ignored so the UI element gets the click, not the note.
        if (cameraController.raycasterCheck.IsPointerOverAnyUI(Input.mousePosition))
        {
            isOnUi = true;
            return;
        }

        CheckIfNoteIsMine();

        if (!noteMultiSelected)
        {
            if (!cameraController.GetCanInteract()) return;


            // Binds the shared settings panel to this note and its anchor; opening note settings
            // hides the section settings panel.
            notePanel.actualNote = gameObject;
            notePanel.WorldAnchor = settingsAnchor;
            if (!notePanel.noteSettings.activeSelf)
            {
                notePanel.noteSettings.SetActive(true);
                newNoteSystemManager.sectionManager.sectionPanel.sectionSettings.gameObject.SetActive(false);
            }
            notePanel.UpdatePositionPanel();

            newNoteSystemManager.noteReaction = GetComponentInChildren<NoteReaction>();

            // Every user sees the settings panel state, but non-owners return here and never start
            // a grab.
            if (noteIsMine)
            {
                notePanel.noteSettings.GetComponent<SettingsObject>().UpdateObjectState(canUpdate, canDelete);
            } else
            {
                notePanel.noteSettings.GetComponent<SettingsObject>().UpdateObjectState(canUpdate,canDelete);
                return;
            }
            // Camera panning is turned off so the drag moves the note and not the view; release
            // turns it back on.
            cameraController.SetCanMove(false);
            // Clears the manager's current note before making this note the one it updates.
            newNoteSystemManager.ResetNote(false);

            newNoteSystemManager.SetUpdateNote(gameObject, noteGestion);
            difference = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition) - (Vector2)transform.localPosition;

            // Settles z against any notes already overlapping before the drag starts.
            CheckObjectWithMinZAxis();
        }
        else
        {
            multipleNoteMovementManager.ClickOnSelection();
        }
    }

    private void OnMouseDrag()
    {
        if (isOnUi) return;

        if (!noteMultiSelected)
        {
            if (!noteIsMine || !cameraController.GetCanInteract()) return;

            // Follows the cursor while keeping the grab offset.
            transform.localPosition = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition) - difference;
            // Arrondir uniquement les composants x et y
            transform.localPosition = new Vector3(
                (float)Math.Round(transform.localPosition.x, 2),
                (float)Math.Round(transform.localPosition.y, 2),
                actualZAxis
            );

            clickDuration += Time.deltaTime;

            gameManager.cursorManager.SetCursor((int)CursorType.Grab);


            // A cursor within 100 pixels of any screen edge pans the camera along with the note.
            if (Input.mousePosition.x > Screen.width - 100 || Input.mousePosition.x < 100 || Input.mousePosition.y > Screen.height - 100 || Input.mousePosition.y < 100)
            {
                cameraController.MoveCamWithObject();
            }

            // Both positions are rounded to one decimal before comparing; with a stored x of 1.0,
            // a dragged x of 1.04 rounds to 1.0 and sends nothing, while 1.26 rounds to 1.3 and
            // sends an update; any z change also sends one.
            if (Math.Abs(Math.Round(transform.localPosition.x, 1) - Math.Round(noteGestion.note.position.x, 1)) > 0.1f || Math.Abs(Math.Round(transform.localPosition.y, 1) - Math.Round(noteGestion.note.position.y, 1)) > 0.1f || !Mathf.Approximately(transform.localPosition.z, noteGestion.note.position.z))
            {
                // Marking the note picked makes CheckIfNoteIsMine deny rights for it and lets
                // trigger overlaps push its z down.
                noteGestion.note.isPicked = true;
                notePanel.UpdatePositionPanel();
                noteGestion.note.position = transform.localPosition;
                newNoteSystemManager.NewPosition(transform.localPosition, true);

                // Serializes the manager's current note state and broadcasts it as a live position
                // update.
                string data = newNoteSystemManager.UpdateNote();
                newNoteSystemManager.SendNote("update note", data);
            }
        } else
        {
            multipleNoteMovementManager.MooveSelection();
        }
    }

    private void OnMouseUp()
    {
        if(isOnUi)
        {
            isOnUi = false;
            return;
        }

        if (!noteMultiSelected)
        {
            // In subject selection mode, a short click with vote rights toggles the note's
            // selection, shows a half-transparent border or hides it, and returns before any
            // release handling.
            if (subjectSelector.isSelectionSubject)
            {
                if (clickDuration < .1f && canVote)
                {
                    isSelectedSubject = !isSelectedSubject;
                    if (isSelectedSubject)
                    {
                        SetAlphaBorder(.5f);
                        subjectSelector.AddNoteSelected(noteGestion);
                    }
                    else
                    {
                        SetAlphaBorder(0f);
                        subjectSelector.RemoveNoteSelected(noteGestion);
                    }
                    return;
                }
            }

            if (!noteIsMine || !cameraController.GetCanInteract())
            {
                return;
            }

            cameraController.SetCanMove(true);

            // With no overlaps and no section the note goes back to z 0; otherwise its z is
            // recomputed from the notes it still touches.
            if (!onAnotherNote && !actualSectionObject)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
                actualZAxis = 0f;
            }
            else
            {
                CheckObjectWithMinZAxis();
            }

            endMultiSelected = false;
            if (!noteIsMine) return;

            // Clears the picked flag on both the note and the manager's local copy so others can
            // take the note.
            noteGestion.note.isPicked = false;
            newNoteSystemManager.localNoteProperties.isPicked = false;

            if (noteInSection && actualSectionObject)
            {
                // iDList and positionList are parallel lists, so the note's id index selects the
                // slot that receives its new local position.
                actualSectionObject.sectionProperties.childrenInformation.positionList[actualSectionObject.sectionProperties.childrenInformation.iDList.IndexOf(noteGestion.note.id)] = transform.localPosition;
            }

            // Queues section adds and removes from the drop point, then each affected section
            // applies its queue; the switching reference is cleared once applied.
            CheckRaycastWithSectionObject();

            if (actualSectionObject) actualSectionObject.CheckAddOrRemoveObject(false);

            if (switchingSectionObject)
            {
                switchingSectionObject.CheckAddOrRemoveObject(false);
                switchingSectionObject = null;
            }

            noteLeavingSection = false;
            // Broadcasts the final state, then refreshes the list-view copy and resets the
            // manager's current note.
            string data = newNoteSystemManager.UpdateNote();

            newNoteSystemManager.SendNote("release note", data);

            newNoteSystemManager.noteViewManager.UpdateNoteInList(noteGestion.note);

            newNoteSystemManager.ResetNote(false);
            clickDuration = 0.0f;
        } else
        {
            multipleNoteMovementManager.UpOnSelection();
        }
    }

    private void CheckRaycastWithSectionObject()
    {
        Vector2 mousePosition = cam.ScreenToWorldPoint(Input.mousePosition);
        // A zero-direction ray acts as a point test at the cursor, with a mask that only hits
        // layer 6.
        RaycastHit2D hit = Physics2D.Raycast(mousePosition, Vector2.zero, Mathf.Infinity, 1 << 6);

        if (hit)
        {
            SectionObject newSectionObjectHit = hit.collider.GetComponent<SectionObject>();
            Debug.Log("objet touché");

            // Dropped on a different section: queued for removal from the current one and for
            // adding to the new one, which becomes switchingSectionObject.
            if (actualSectionObject && actualSectionObject != newSectionObjectHit)
            {
                switchingSectionObject = newSectionObjectHit;
                actualSectionObject.tempChildrensToRemove.Add(gameObject);
                switchingSectionObject.tempChildrensToAdd.Add(gameObject);
            }
            else if (!actualSectionObject)
            {
                actualSectionObject = newSectionObjectHit;
                actualSectionObject.tempChildrensToAdd.Add(gameObject);
            }
        }
        else
        {
            Debug.Log("aucun objet touché");
            // Dropped outside every section while in one: queued for removal from it.
            if (actualSectionObject)
            {
                actualSectionObject.tempChildrensToRemove.Add(gameObject);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only colliders on objects named "note(Clone)" count as overlapping notes.
        if (other.name == "note(Clone)")
        {
            collidingObjects.Add(other.gameObject);
            SetNewZPosition();
            onAnotherNote = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.name == "note(Clone)")
        {
            collidingObjects.Remove(other.gameObject);
            SetNewZPosition();

            // When the last overlap leaves, z goes back to the resting value, -0.0001 inside a
            // section or 0 outside.
            if (collidingObjects.Count == 0)
            {
                onAnotherNote = false;
                actualZAxis = noteInSection ? -0.0001f : 0;
            }
        }
    }

    public void ModifyPanel()
    {
        // The panel is activated first because GameObject.Find only returns active objects.
        modifyNotePanel.SetActive(true);
        // The input field and color image are looked up by name once and then cached.
        if (modifyPanelText == null)
        {
            modifyPanelText = GameObject.Find("ModifierTextNote").GetComponent<TMP_InputField>();
        }

        if (colorModifyCanvas == null)
        {
            colorModifyCanvas = GameObject.Find("ModifierCouleurNoteInfo").GetComponent<Image>();
        }

        // Fills the editor with the note's text and its colors, converted from their string form
        // by ColorConverter.
        modifyPanelText.text = noteGestion.note.text;
        modifyPanelText.textComponent.color = colorConverter.StringToColor(noteGestion.note.textColor);
        colorModifyCanvas.color = colorConverter.StringToColor(noteGestion.note.color);

        StartCoroutine(WaitForActive());
    }

    private IEnumerator WaitForActive()
    {
        // After half a second, activates the panel's first child if the panel is still open but
        // that child is not.
        yield return new WaitForSeconds(.5f);
        if (!modifyNotePanel.transform.GetChild(0).gameObject.activeSelf && modifyNotePanel.activeSelf)
        {
            modifyNotePanel.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    private void SetNewZPosition()
    {
        // Overlaps only change depth for a note being dragged or created within the last second.
        if (noteGestion.note.isPicked || noteJustCreated)
        {
             CheckObjectWithMinZAxis();
        }
    }

    public void CheckObjectWithMinZAxis()
    {
        // minZAxis starts at 0, so only negative z values lower it; for overlaps at z 0 and
        // -0.0002 with actualZAxis 0, the minimum is -0.0002 and the note moves to -0.0003.
        if (collidingObjects.Count > 0)
        {
            float minZAxis = 0f;
            for (int i = 0; i < collidingObjects.Count; i++)
            {
                if (collidingObjects[i].transform.localPosition.z < minZAxis)
                {
                    minZAxis = collidingObjects[i].transform.localPosition.z;
                }
            }
            // A note already below the minimum, for example at -0.0005 against -0.0002, stays
            // where it is.
            if (minZAxis <= actualZAxis)
            {
                actualZAxis = minZAxis - .0001f;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, actualZAxis);
                noteGestion.note.position = transform.localPosition;
            }
        }
        else if (!actualSectionObject)
        {
            actualZAxis = 0;
        }
    }

    private IEnumerator WaitForNoteCreation()
    {
        yield return new WaitForSeconds(1);
        noteJustCreated = false;
    }

    public void SetSelectSubject(bool state)
    {
        // Sets the selection flag without changing the border; SetAlphaBorder does that
        // separately.
        isSelectedSubject = state;
    }

    public void SetAlphaBorder(float alpha)
    {
        // Keeps the border's RGB and changes only its transparency.
        noteBorder.color = new Color(noteBorder.color.r, noteBorder.color.g, noteBorder.color.b, alpha);
    }

}
