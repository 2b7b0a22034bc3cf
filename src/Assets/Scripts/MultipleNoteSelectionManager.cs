/*
 * Lets the user multi-select notes, either by dragging a rectangle or by ctrl-clicking single
 * notes. Selected notes are moved under selectedNoteParent, and a line renderer, sprite and box
 * collider are drawn around them. The mouse handlers must run in order: OnMouseDown starts a
 * rectangle, or dissolves the current selection. OnMouseDrag reshapes the rectangle and collects
 * candidates into notesToAddToSelections, and OnMouseUp commits them into listOfSelectedNotes.
 * Separately, server messages group notes selected on another client under a temporary parent.
 * Both flows end in ResetAllElements, which hides the area and clears MultipleNoteGestion's shared
 * properties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

public class MultipleNoteSelectionManager : MonoBehaviour
{
    //**************************************\\
    //**************************************\\
    //***************VARIABLES**************\\
    //**************************************\\
    //**************************************\\

    #region VARIABLES

    GameManager gameManager;
    WS_Client ws;

    public CameraController cameraController;

    /// <summary>
    /// Fixed corner where the drag started, in world space with z forced to -1.
    /// </summary>
    Vector3 areaStartPosition;
    Vector3 areaBottomLeft;
    Vector3 areaTopRight;
    Vector3 ActualMousePosition;

    /// <summary>
    /// Notes inside the dragged box; rebuilt every drag frame and moved into the selection on mouse
    /// up.
    /// </summary>
    public List<GameObject> notesToAddToSelections;
    public MultipleNoteGestion multipleNoteGestion;

    [SerializeField] public GameObject defaultNoteParent;
    [SerializeField] GameObject selectedNoteParent;
    /// <summary>
    /// Created on demand to group notes that the server reports as selected elsewhere; destroyed
    /// when the server ends that selection.
    /// </summary>
    GameObject tempNoteParent;

    [Header("Selection Area")]
    public List<GameObject> listOfSelectedNotes;
    [SerializeField] LineRenderer areaLineRenderer;
    [SerializeField] BoxCollider2D areaCollider;
    [SerializeField] SpriteRenderer areaSpriteRenderer;
    List<Vector3> areaCornerPosList;

    bool selectionMode = false;

    /// <summary>
    /// Set when a press starts over UI, so that the following drag and release are ignored.
    /// </summary>
    bool isOnUi = false;
    #endregion

    //**************************************\\
    //**************************************\\
    //****************UPDATE****************\\
    //**************************************\\
    //**************************************\\

    #region UPDATE

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        ws = FindObjectOfType<WS_Client>();
        multipleNoteGestion = FindObjectOfType<MultipleNoteGestion>();
        areaCornerPosList = new List<Vector3>();
        listOfSelectedNotes = new List<GameObject>();

        areaLineRenderer.enabled = false;
        areaCollider.enabled = false;
        areaSpriteRenderer.enabled  = false;
    }

    /// <summary>
    /// A press with notes already selected dissolves that selection and tells the server; a press
    /// with none selected starts a new rectangle at the mouse. Touch input is ignored here.
    /// </summary>
    void OnMouseDown()
    {

        if (cameraController.raycasterCheck.IsPointerOverAnyUI(Input.mousePosition))
        {
            isOnUi = true;
        }

        else
        {
            if (Input.touchCount > 0) return;


            if (cameraController.GetCanInteract())
            {
                if (listOfSelectedNotes.Count > 0)
                {
                    ChangeNotesParent(defaultNoteParent);

                    ResetAllElements();

                    SendEndSelection();
                }
                else if (listOfSelectedNotes.Count == 0)
                {
                    ActiveSelection();

                    ActualMousePosition = cameraController.gameObject.GetComponent<Camera>().ScreenToWorldPoint(Mouse.current.position.ReadValue());
                    ActualMousePosition = new Vector3(ActualMousePosition.x, ActualMousePosition.y, -1);

                    areaStartPosition = ActualMousePosition;
                }
            }
        }
        
    }

    /// <summary>
    /// Rebuilds the rectangle each frame from the start corner and the current mouse position. Its
    /// corners run start, (mouse.x, start.y), mouse, (start.x, mouse.y).
    /// </summary>
    void OnMouseDrag()
    {
        if (isOnUi) return;

        if (Input.touchCount > 0) return;

        if (cameraController.GetCanInteract())
        {
            if (listOfSelectedNotes.Count == 0)
            {
                areaCornerPosList.Clear();
                areaLineRenderer.positionCount = areaCornerPosList.Count;
                areaLineRenderer.positionCount = 4;

                ActualMousePosition = cameraController.gameObject.GetComponent<Camera>().ScreenToWorldPoint(Mouse.current.position.ReadValue());
                ActualMousePosition = new Vector3(ActualMousePosition.x, ActualMousePosition.y, -1);

                areaBottomLeft = new Vector3(areaStartPosition.x, ActualMousePosition.y, -1);
                areaTopRight = new Vector3(ActualMousePosition.x, areaStartPosition.y, -1);

                areaCornerPosList.Add(areaStartPosition);
                areaCornerPosList.Add(areaTopRight);
                areaCornerPosList.Add(ActualMousePosition);
                areaCornerPosList.Add(areaBottomLeft);

                areaLineRenderer.SetPositions(areaCornerPosList.ToArray());

                // The sprite is centred midway and scaled by the signed drag vector, so dragging
                // left or down gives a negative scale. The collider takes the absolute size.
                // Example: start (0,0) and mouse (-2,3) give centre (-1,1.5), scale (-2,3) and
                // collider size (2,3).
                areaSpriteRenderer.transform.localPosition = areaStartPosition + (ActualMousePosition - areaStartPosition) / 2;
                areaSpriteRenderer.transform.localScale = ActualMousePosition - areaStartPosition;

                areaCollider.size = new Vector2(Mathf.Abs(areaSpriteRenderer.transform.localScale.x), Mathf.Abs(areaSpriteRenderer.transform.localScale.y));
                areaCollider.offset = areaSpriteRenderer.transform.localPosition;

                notesToAddToSelections.Clear();
                // Only colliders on the "Note" layer count. A note qualifies if the part of its id
                // before '#' equals this member's id, or if the user's role allows selections.
                foreach (Collider2D note in Physics2D.OverlapBoxAll(areaCollider.bounds.center, areaCollider.size, 0, LayerMask.GetMask("Note")))
                    if (areaCollider.enabled && (note.GetComponent<NoteGestion>().note.id.Split("#")[0] == gameManager.idMember || ws.gameManager.userRole.selections)) notesToAddToSelections.Add(note.gameObject);
                
            }
        }
    }

    /// <summary>
    /// Commits the candidates collected while dragging; if nothing ended up selected, the area is
    /// hidden again.
    /// </summary>
    void OnMouseUp()
    {
        if (isOnUi)
        {
            isOnUi = false;
        }
        else
        {
            if (Input.touchCount > 0) return;

            if (cameraController.GetCanInteract())
            {
                if (notesToAddToSelections.Count > 0)
                {
                    foreach (GameObject obj in notesToAddToSelections)
                    {
                        AddNoteToSelectedList(obj);
                    }
                    notesToAddToSelections.Clear();
                    CheckListCount();
                }

                if (listOfSelectedNotes.Count == 0)
                {
                    ResetAllElements();
                }
            } 
        }
        
    }

    /// <summary>
    /// Moves every selected note under newParent and zeroes its local z. The note's multi-selected
    /// flag is set only when newParent is named "SelectionNoteParent". The list is emptied at the
    /// end, so the notes are no longer tracked as selected.
    /// </summary>
    void ChangeNotesParent(GameObject newParent)
    {
        bool isSelected = newParent.transform.name == "SelectionNoteParent";

        for (int i = 0; i < listOfSelectedNotes.Count; i++)
        {
            listOfSelectedNotes[i].transform.SetParent(newParent.transform);
            listOfSelectedNotes[i].GetComponent<NoteMovement>().noteMultiSelected = isSelected;

            listOfSelectedNotes[i].transform.localPosition = new Vector3(
                listOfSelectedNotes[i].transform.localPosition.x, 
                listOfSelectedNotes[i].transform.localPosition.y, 
                0);

            listOfSelectedNotes[i].GetComponent<NoteMovement>().CheckObjectWithMinZAxis();
        }

        listOfSelectedNotes.Clear();
    }

    /// <summary>
    /// Tells the server that this client's selection has ended.
    /// </summary>
    void SendEndSelection()
    {
        DataEmit dataEmit = new()
        {
            action = "selection end",
            properties = "no properties"
        };

        ws.SendData(JsonUtility.ToJson(dataEmit));
    }
    #endregion

    //**************************************\\
    //**************************************\\
    //******************CKLI****************\\
    //**************************************\\
    //**************************************\\

    #region Actions

    public void TrySelectNoteWithCtrl(InputAction.CallbackContext context)
    {
        // Bound to an input action; it acts only on the performed phase. A zero-direction raycast
        // is a point query at the mouse's world position.
        if (context.performed)
        {
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue()), Vector2.zero);
            
            if (hit.collider != null)
            {
                if (CheckNoteSelectable(hit))
                {
                    AddNoteToSelectedList(hit.collider.gameObject);
                    CheckListCount();
                }
                else if (CheckNoteDeselectable(hit))
                {
                    RemoveNoteFromSelectedList(hit.collider.gameObject);
                    CheckListCount();
                }
            }
        }
    }

    /// <summary>
    /// True only for an unselected object named "note(Clone)" that this member owns or may select
    /// through the role.
    /// </summary>
    bool CheckNoteSelectable(RaycastHit2D hit)
    {
        if (hit.transform.name == "note(Clone)")
        {
            if (hit.collider.gameObject.GetComponent<NoteGestion>().note.id.Split("#")[0] == gameManager.idMember || ws.gameManager.userRole.selections)
            {
                if (!listOfSelectedNotes.Contains(hit.collider.gameObject))
                {
                    return true;
                }
                else return false;
            }
            else return false;
        }
        else return false;
    }

    /// <summary>
    /// A hit on the selection parent itself is resolved by testing the mouse against each selected
    /// note; that path returns false because CheckMouseOnSelectedNote already removes the note and
    /// updates the area.
    /// </summary>
    bool CheckNoteDeselectable(RaycastHit2D hit)
    {
        if (hit.transform.name == "SelectionNoteParent")
        {
            CheckMouseOnSelectedNote();
            return false;
        }
        else if (hit.transform.name == "note(Clone)")
        {
            if (hit.collider.gameObject.GetComponent<NoteGestion>().note.id.Split("#")[0] == gameManager.idMember || ws.gameManager.userRole.selections)
            {
                if (listOfSelectedNotes.Contains(hit.collider.gameObject))
                {
                    return true;
                }
                else return false;
            }
            else return false;
        }
        else return false;
    }

    /// <summary>
    /// Turns the area on and reparents the note under selectedNoteParent.
    /// </summary>
    void AddNoteToSelectedList(GameObject note)
    {
        listOfSelectedNotes.Add(note);

        note.GetComponent<NoteMovement>().noteMultiSelected = true;

        if (!areaCollider.enabled) areaCollider.enabled = true;
        if (!areaLineRenderer.enabled) areaLineRenderer.enabled = true;
        if (!areaSpriteRenderer.enabled) areaSpriteRenderer.enabled = true;

        note.transform.SetParent(selectedNoteParent.transform);
    }

    /// <summary>
    /// Besides clearing noteMultiSelected, raises endMultiSelected and returns the note to the
    /// default parent.
    /// </summary>
    void RemoveNoteFromSelectedList(GameObject note)
    {
        listOfSelectedNotes.Remove(note);

        note.GetComponent<NoteMovement>().noteMultiSelected = false;
        note.GetComponent<NoteMovement>().endMultiSelected = true;

        note.transform.SetParent(defaultNoteParent.transform);
    }

    /// <summary>
    /// Shows and refits the area while any note is selected; otherwise hides it.
    /// </summary>
    void CheckListCount()
    {
        if (listOfSelectedNotes.Count > 0)
        {
            ActiveSelection();

            ResizeArea();
        }
        else
        {
            ResetAllElements();
        }
    }

    /// <summary>
    /// Treats each selected note as a 1x1 box around its collider offset, scaled by its local
    /// scale, and deselects the one under the mouse. Example: a note at (2,3) with zero offset and
    /// scale 2 covers x from 1 to 3 and y from 2 to 4, bounds excluded.
    /// </summary>
    void CheckMouseOnSelectedNote()
    {
        for (int i = 0; i < listOfSelectedNotes.Count; i++)
        {
            PolygonCollider2D notecollider = listOfSelectedNotes[i].GetComponent<PolygonCollider2D>();
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());

            Vector2 boxSize = new Vector2(1.0f, 1.0f);

            Vector2 offset = notecollider.offset;

            Vector3 scale = notecollider.transform.localScale;
            Vector3 topLeft = new Vector3(
                notecollider.transform.position.x + (offset.x + boxSize.x / 2) * scale.x,
                notecollider.transform.position.y + (offset.y - boxSize.y / 2) * scale.y,
                0
            );

            Vector3 bottomRight = new Vector3(
                notecollider.transform.position.x + (offset.x - boxSize.x / 2) * scale.x,
                notecollider.transform.position.y + (offset.y + boxSize.y / 2) * scale.y,
                0
            );

            if (mousePos.x > bottomRight.x && mousePos.x < topLeft.x &&
                mousePos.y > topLeft.y && mousePos.y < bottomRight.y)
            {
                RemoveNoteFromSelectedList(listOfSelectedNotes[i]);
                // Removal shifts later notes down one index, so the same index is checked again.
                i--;
            }
        }

        CheckListCount();
    }

    
    /// <summary>
    /// Fits the area to the union of the selected notes' colliders. The offset is the union's
    /// centre minus selectedNoteParent's position, and the sprite copies the collider's size and
    /// offset.
    /// </summary>
    public void ResizeArea()
    {
        Bounds newBounds = ChangeBoundSize();

        areaCollider.size = newBounds.size;
        areaCollider.offset = newBounds.center - selectedNoteParent.transform.position;

        areaSpriteRenderer.transform.localScale = areaCollider.size;
        areaSpriteRenderer.transform.localPosition = areaCollider.offset;

        SetLineRenderer();
    }

    /// <summary>
    /// The first collider replaces the starting box, so the parent's position is not part of the
    /// union. An empty list returns a zero-size box at the parent's position.
    /// </summary>
    Bounds ChangeBoundSize()
    {

        Bounds newbounds = new Bounds(selectedNoteParent.transform.position, Vector3.zero);
        bool hasBounds = false;

        for (int i = 0; i < listOfSelectedNotes.Count; i++)
        {
            PolygonCollider2D notecollider = listOfSelectedNotes[i].GetComponent<PolygonCollider2D>();

            // Initialiser les limites avec le premier collider
            if (!hasBounds)
            {
                newbounds = notecollider.bounds;
                hasBounds = true;
            }
            else
            {
                // Élargir les limites pour englober ce collider
                newbounds.Encapsulate(notecollider.bounds);
            }
        }

        return newbounds;

    }

    /// <summary>
    /// Corners are the collider offset plus or minus half its size, scaled by the transform's local
    /// scale and added to its position. They are traced as (+x,+y), (+x,-y), (-x,-y), (-x,+y).
    /// Example: size (4,2), offset (1,0), scale 1 at the origin gives (3,1), (3,-1), (-1,-1),
    /// (-1,1).
    /// </summary>
    public void SetLineRenderer()
    {
        Vector2 areaSize = areaCollider.size;
        Vector2 offset = areaCollider.offset;

        Vector3 scale = areaCollider.transform.localScale;

        Vector3 topLeftCorner = new Vector3(
                areaCollider.transform.position.x + (offset.x + areaSize.x / 2) * scale.x,
                areaCollider.transform.position.y + (offset.y + areaSize.y / 2) * scale.y,
                0
            );

        Vector3 bottomLeftCorner = new Vector3(
                areaCollider.transform.position.x + (offset.x + areaSize.x / 2) * scale.x,
                areaCollider.transform.position.y + (offset.y - areaSize.y / 2) * scale.y,
                0
            );

        Vector3 bottomRightCorner = new Vector3(
                areaCollider.transform.position.x + (offset.x - areaSize.x / 2) * scale.x,
                areaCollider.transform.position.y + (offset.y - areaSize.y / 2) * scale.y,
                0
            );

        Vector3 topRightCorner = new Vector3(
                areaCollider.transform.position.x + (offset.x - areaSize.x / 2) * scale.x,
                areaCollider.transform.position.y + (offset.y + areaSize.y / 2) * scale.y,
                0
            );

        areaCornerPosList.Clear();

        areaCornerPosList.Add(topLeftCorner);
        areaCornerPosList.Add(bottomLeftCorner);
        areaCornerPosList.Add(bottomRightCorner);
        areaCornerPosList.Add(topRightCorner);

        areaLineRenderer.positionCount = areaCornerPosList.Count;
        areaLineRenderer.SetPositions(areaCornerPosList.ToArray());
    }

    /// <summary>
    /// Applies a selection reported by the server. Notes left in the previous temporary group go
    /// back to the default parent. Every note whose id is listed and that has a NoteMovement is put
    /// in the group with its local z zeroed. The group is then moved to parentPos, which carries
    /// its notes along.
    /// </summary>
    public void CheckParentInformation(string properties)
    {
        MultipleNoteParentProperties properti = JsonUtility.FromJson<MultipleNoteParentProperties>(properties);
        
        if (tempNoteParent)
        {
            if (tempNoteParent.transform.childCount > 0)
            {
            for (int i = 0; i < tempNoteParent.transform.childCount; i++)
            {
                tempNoteParent.transform.GetChild(i).transform.SetParent(defaultNoteParent.transform);

                // Reparenting removes the child from this list, so the index steps back to read
                // the next child at the same slot.
                i--;
                    }
            }
        }

        NoteGestion[] allNotes = FindObjectsOfType<NoteGestion>();

        foreach (NoteGestion note in allNotes)
        {
            foreach (string notesId in properti.notesId)
            {
                if (note.note.id == notesId && note.GetComponent<NoteMovement>())
                {
                    if (!tempNoteParent) tempNoteParent = new GameObject("tempNoteParent");

                    if (note.transform.parent != tempNoteParent.transform)
                    {
                        note.transform.SetParent(tempNoteParent.transform);

                        note.transform.localPosition = new Vector3(
                            note.transform.localPosition.x, 
                            note.transform.localPosition.y, 
                            0);
                    }
                } 
            }
        }

        if (tempNoteParent) tempNoteParent.transform.position = properti.parentPos;
    }

    /// <summary>
    /// Returns every note in the temporary group to the default parent with its flag cleared, then
    /// destroys the group. The destroy happens only when the group had children, and the area is
    /// reset in every case.
    /// </summary>
    public void EndSelectionFromServer()
    {
        if (tempNoteParent)
        {
            if (tempNoteParent.transform.childCount > 0)
            {
            for (int i = 0; i < tempNoteParent.transform.childCount; i++)
            {
                    Transform child = tempNoteParent.transform.GetChild(i);

                    child.GetComponent<NoteMovement>().noteMultiSelected = false;
                    child.transform.SetParent(defaultNoteParent.transform);

                    child.transform.localPosition = new Vector3(
                        child.transform.localPosition.x,
                        child.transform.localPosition.y,
                        0);

                    child.GetComponent<NoteMovement>().CheckObjectWithMinZAxis();

                    i--;
                }
                Destroy(tempNoteParent);
            }
        }

        ResetAllElements();
    }

    void ActiveSelection()
    {
        if (!areaCollider.enabled) areaCollider.enabled = true;
        if (!areaLineRenderer.enabled) areaLineRenderer.enabled = true;
        if (!(areaLineRenderer.positionCount == 4)) areaLineRenderer.positionCount = 4;
        if (!areaSpriteRenderer.enabled) areaSpriteRenderer.enabled = true;
    }

    /// <summary>
    /// Collapses the area to zero at the origin and hides it. Also clears the note ids and position
    /// in MultipleNoteGestion's shared properties.
    /// </summary>
    void ResetAllElements()
    {
        selectedNoteParent.transform.position = new Vector3(0, 0, 0);

        areaCollider.size = new Vector2(0, 0);
        areaCollider.offset = new Vector2(0, 0);

        areaSpriteRenderer.transform.localScale = new Vector3(0, 0, 0);
        areaSpriteRenderer.transform.localPosition = new Vector3(0, 0, 0);


        areaCornerPosList.Clear();
        areaLineRenderer.positionCount = 0;

        multipleNoteGestion.parentProperties.notesId.Clear();
        multipleNoteGestion.parentProperties.parentPos = new Vector3(0, 0, 0);

        areaCollider.enabled = false;
        areaSpriteRenderer.enabled = false;
        areaLineRenderer.enabled = false;
    }
    #endregion
}
