/*
 * Makes a section rectangle in the 2D workspace that can be dragged, resized from its edges, and
 * used as a container for notes and other sections. OnMouseDown checks UI overlap and permission,
 * records the starting mouse position, size, position and child positions, and decides between
 * edge resizing and moving. OnMouseDrag applies the change relative to that recorded start and
 * pushes updates through SectionManager. OnMouseUp works out what now lies inside this section and
 * which section lies under the cursor, queuing entries in the tempChildrensToAdd and
 * tempChildrensToRemove lists of this and other SectionObject instances. CheckAddOrRemoveObject
 * then reparents the queued objects and sends the changes.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SectionObject : MonoBehaviour
{
    [Header("Section Object")]

    [SerializeField] private Transform settingsAnchor;
    /// <summary>
    /// Sprite whose size is kept equal to the collider size in ResizeSection.
    /// </summary>
    [SerializeField] private SpriteRenderer areaCenterRenderer;
    /// <summary>
    /// Its size is the section's size; its bounds drive edge detection on mouse down and the
    /// containment test on mouse up.
    /// </summary>
    public BoxCollider2D sectionCollider;
    [SerializeField] private RectTransform sectionName;
    /// <summary>
    /// Scaled to the section size on each applied resize.
    /// </summary>
    public Transform sectionMask;
    /// <summary>
    /// Container for notes and nested sections; during a resize, child i is matched with
    /// initialChildPositions[i] and written into childrenInformation.positionList[i].
    /// </summary>
    public Transform notesParentInSection;
    private Camera cam;
    /// <summary>
    /// Top-level note container taken from SectionManager in Start; removed notes are reparented
    /// here.
    /// </summary>
    private Transform defaultNoteParent;
    /// <summary>
    /// Top-level section container; a section with no containing section has actualSectionParent
    /// equal to this.
    /// </summary>
    private Transform defaultSectionParent;
    /// <summary>
    /// Recomputed by CheckSectionInteractable on each mouse down; drag and mouse up do nothing
    /// while it is false.
    /// </summary>
    private bool sectionInteractable;
    /// <summary>
    /// Either defaultSectionParent or the notesParentInSection of the section that holds this one.
    /// </summary>
    public Transform actualSectionParent;
    /// <summary>
    /// Set when this section is dropped on a different section than its current one; consumed and
    /// cleared in OnMouseUp.
    /// </summary>
    public Transform switchingSectionParent;
    /// <summary>
    /// Set and cleared by the containing section's SetObjectToSection and RemoveObjectFromSection;
    /// picks the drag z value.
    /// </summary>
    public bool inSection;
    /// <summary>
    /// True when the mouse-down point was within edgeThreshold of any collider edge, so dragging
    /// resizes instead of moving.
    /// </summary>
    private bool mouseOnEdge;
    private Vector2 initialMousePos;
    private Vector2 initialSize;
    private Vector3 initialPosition;

    /// <summary>
    /// True for one second after Start, then cleared by WaitForSectionCreation.
    /// </summary>
    public bool sectionJustCreated;


    /// <summary>
    /// World-unit width of the grab band at each edge; with bounds min.x 0, a click at x 0.15 sets
    /// resizingLeft.
    /// </summary>
    private float edgeThreshold = 0.2f;
    private bool resizingLeft;
    private bool resizingRight;
    private bool resizingTop;
    private bool resizingBottom;
    /// <summary>
    /// Length of the last drag delta; zero outside a drag, which the trigger handlers use to ignore
    /// contacts.
    /// </summary>
    private float movementMagnitude;
    private List<Vector3> areaCornerPosList = new List<Vector3>();

    private SectionManager sectionManager;
    public SectionProperties sectionProperties;
    private CameraController cameraController;
    /// <summary>
    /// Pending membership changes, filled by this or another section's
    /// CheckRaycastWithSectionObject and emptied by CheckAddOrRemoveObject.
    /// </summary>
    public List<GameObject> tempChildrensToAdd = new List<GameObject>();
    public List<GameObject> tempChildrensToRemove = new List<GameObject>();

    /// <summary>
    /// Set when a press starts over UI so the matching drag is ignored and the release only clears
    /// the flag.
    /// </summary>
    private bool isOnUi = false;
    /// <summary>
    /// Child local positions captured at mouse down, so each resize step starts from the same
    /// baseline; cleared on mouse up.
    /// </summary>
    private List<Vector3> initialChildPositions = new List<Vector3>();

    void Start()
    {
        cam = Camera.main;
        sectionJustCreated = true;

        // SectionManager and CameraController are looked up once here; later methods rely on them
        // being set.
        sectionManager = FindFirstObjectByType<SectionManager>();
        cameraController = FindFirstObjectByType<CameraController>();
        defaultSectionParent = sectionManager.sectionParent.transform;
        defaultNoteParent = sectionManager.newNoteSystemManager.notesParent.transform;

        // The scene parent at creation is taken as the current container.
        actualSectionParent = transform.parent;

        // Starts the one-second timer that clears sectionJustCreated.
        StartCoroutine(WaitForSectionCreation());
    }

    void OnMouseDown()
    {
        // A press over UI is recorded and ignored so the panel underneath keeps the click.
        if (cameraController.raycasterCheck.IsPointerOverAnyUI(Input.mousePosition))
        {
            isOnUi = true;
            return;
        }
        else
        {
            // Permission is re-evaluated on every press, since ownership, role or picked state may
            // have changed.
            CheckSectionInteractable();

            if (!sectionInteractable || !cameraController.GetCanInteract()) return;

            // Marks the section as held; CheckSectionInteractable refuses a press while this is
            // true, until OnMouseUp clears it.
            sectionProperties.isPicked = true;

            // A top-level section with a stale container reference is reset to the default
            // container before the drop logic reads it.
            if (!inSection && actualSectionParent != defaultSectionParent)
            {
                actualSectionParent = defaultSectionParent;
            }

            // Points the settings panel at this section, showing it and hiding note settings if
            // the panel was hidden.
            sectionManager.sectionPanel.sectionSettings.section = this.gameObject;
            if (!sectionManager.sectionPanel.sectionSettings.gameObject.activeSelf)
            {
                sectionManager.sectionPanel.sectionSettings.gameObject.SetActive(true);
                sectionManager.newNoteSystemManager.notePanel.noteSettings.SetActive(false);
            }

            sectionManager.sectionPanel.WorldAnchor = settingsAnchor;
            sectionManager.sectionPanel.sectionCollider = sectionCollider;
            sectionManager.sectionPanel.UpdatePositionPanel();

            cameraController.SetCanMove(false);
            // Sends the picked state; only the sixth flag is set here, and OnMouseUp sets it again
            // after clearing isPicked.
            sectionManager.SendUpdatedSection(sectionProperties, false, false, false, false, false, true, false);

            // Start-of-gesture values; drag and resize compute every frame from these rather than
            // accumulating small steps.
            initialMousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            initialSize = sectionCollider.size;
            initialPosition = gameObject.transform.localPosition;
            for (int i = 0; i < notesParentInSection.childCount; i++)
            {
                // Appended in child order so the index matches GetChild(i) in ResizeSection.
                initialChildPositions.Add(notesParentInSection.GetChild(i).transform.localPosition);
            }
            Bounds sectionBounds = sectionCollider.bounds;
            // A corner press sets two flags, e.g. top-left sets resizingLeft and resizingTop, and
            // ResizeSection handles both axes.
            resizingLeft = initialMousePos.x <= sectionBounds.min.x + edgeThreshold;
            resizingRight = initialMousePos.x >= sectionBounds.max.x - edgeThreshold;
            resizingTop = initialMousePos.y >= sectionBounds.max.y - edgeThreshold;
            resizingBottom = initialMousePos.y <= sectionBounds.min.y + edgeThreshold;
            mouseOnEdge = resizingLeft || resizingRight || resizingTop || resizingBottom;
        }
    }

    void OnMouseDrag()
    {
        // Ignores drags that began over UI.
        if (isOnUi) return;
        if (!sectionInteractable || !cameraController.GetCanInteract()) return;
        Vector2 currentMousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        // Delta from the press point, e.g. press at (2,3) and now (3,5) gives (1,2).
        Vector2 delta = currentMousePos - initialMousePos;

        // Skips frames where the drag distance has not changed, avoiding repeated updates and
        // network sends.
        if (!Mathf.Approximately(delta.magnitude, movementMagnitude))
        {
            movementMagnitude = delta.magnitude;
            if (mouseOnEdge)
            {
                ResizeSection(delta);
            }
            else
            {
                // Z is -0.1 inside a section and 1 at top level, the same values
                // SetObjectToSection and RemoveObjectFromSection use.
                if (inSection)
                {
                    (gameObject.transform.localPosition) = new Vector3(initialPosition.x + delta.x, initialPosition.y + delta.y, -0.1f);
                }
                else
                {
                    (gameObject.transform.localPosition) = new Vector3(initialPosition.x + delta.x, initialPosition.y + delta.y, 1f);
                }
                // Scrolls the camera when the pointer is within 100 pixels of any screen edge.
                if (Input.mousePosition.x > Screen.width - 100 || Input.mousePosition.x < 100 || Input.mousePosition.y > Screen.height - 100 || Input.mousePosition.y < 100)
                {
                    cameraController.MoveCamWithObject();
                }
                // Stored position uses the same delta as the transform so the sent value matches
                // what is shown.
                sectionProperties.position = initialPosition + (Vector3)delta;
                sectionManager.SendUpdatedSection(sectionProperties, false, false, false, true, false, false, false);
            }
            sectionManager.sectionPanel.UpdatePositionPanel();
        }
    }
    void OnMouseUp()
    {
        // Closes a press that started over UI without any drop handling.
        if (isOnUi)
        {
            isOnUi = false;
            return;
        }
        if (!sectionInteractable || !cameraController.GetCanInteract()) return;
        cameraController.SetCanMove(true);
        sectionManager.sectionPanel.UpdatePositionPanel();
        // Queues membership changes on this section and on the old and new containing sections.
        CheckRaycastWithSectionObject();
        if (actualSectionParent != defaultSectionParent)
        {
            // The old container is processed first so this section is detached before the new
            // container adds it.
            actualSectionParent.GetComponentInParent<SectionObject>().CheckAddOrRemoveObject(false);
        }
        if (switchingSectionParent)
        {
            // Then the section it was dropped on applies its queued additions, and the reference
            // is cleared for the next drop.
            switchingSectionParent.GetComponentInParent<SectionObject>().CheckAddOrRemoveObject(false);
            switchingSectionParent = null;
        }
        // If processing did not leave this section under actualSectionParent, it is treated as top
        // level again.
        if (transform.parent != actualSectionParent)
        {
            actualSectionParent = defaultSectionParent;
        }

        // Applies changes for notes and sections that now fall inside or outside this section's
        // own area.
        if (tempChildrensToAdd.Count > 0 || tempChildrensToRemove.Count > 0)
        {
            Debug.Log("✅ Going to add or remove children !");
            CheckAddOrRemoveObject(false);
        }
        // Resets gesture state so the next press starts fresh and the trigger handlers ignore
        // contacts again.
        initialChildPositions.Clear();
        movementMagnitude = 0;
        sectionProperties.isPicked = false;
        // Sends the released state with the picked flag cleared.
        sectionManager.SendUpdatedSection(sectionProperties, false, false, false, true, false, true, false);


    }

    /// <summary>
    /// Applies queued membership changes; receiveSection true means the change came from elsewhere,
    /// so nothing is sent and stored positions are restored.
    /// </summary>
    public void CheckAddOrRemoveObject(bool receiveSection)
    {
        // An object queued both to enter and to leave cancels out and is dropped from both lists.
        List<GameObject> commonElements = tempChildrensToAdd.Intersect(tempChildrensToRemove).ToList();
        foreach (GameObject obj in commonElements)
        {
            tempChildrensToAdd.Remove(obj);
            tempChildrensToRemove.Remove(obj);
        }
        if (tempChildrensToRemove.Count > 0)
        {
            for (int i = 0; i < tempChildrensToRemove.Count; i++)
            {
                // Entries whose GameObject has been destroyed compare as false in Unity and are
                // skipped.
                if (tempChildrensToRemove[i])
                {
                    Debug.Log("✅ call RemoveObjectFromSection !");
                    RemoveObjectFromSection(tempChildrensToRemove[i], receiveSection);
                    UserLogManager.Instance.AddLog("Remove children " + tempChildrensToRemove[i].name + " from section " + sectionProperties.name + " ");
                }
            }
            // Removals are cleared before additions run.
            tempChildrensToRemove.Clear();
        }
        if (tempChildrensToAdd.Count > 0)
        {
            for (int i = 0; i < tempChildrensToAdd.Count; i++)
            {
                if (tempChildrensToRemove.Count > 0)
                {
                    if (!tempChildrensToRemove.Contains(tempChildrensToAdd[i]))
                    {
                        Debug.Log("✅ call SetObjectToSection !");
                        SetObjectToSection(tempChildrensToAdd[i], receiveSection);
                        UserLogManager.Instance.AddLog("Add children " + tempChildrensToAdd[i].name + " to section " + sectionProperties.name + " ");
                    }
                    else
                    {
                        tempChildrensToRemove.Remove(tempChildrensToAdd[i]);
                    }
                }
                else
                {
                    SetObjectToSection(tempChildrensToAdd[i], receiveSection);
                    UserLogManager.Instance.AddLog("Add children " + tempChildrensToAdd[i].name + " to section " + sectionProperties.name + " ");
                }
            }
            tempChildrensToAdd.Clear();
        }
    }


    /// <summary>
    /// Resizes around the dragged edge: dragging the left edge by delta.x -1 on a width-4 section
    /// at x 0 gives width 5 and centre x -0.5.
    /// </summary>
    void ResizeSection(Vector3 delta)
    {
        Vector3 newPosition = initialPosition;
        Vector2 newSize = initialSize;

        if (resizingLeft || resizingRight)
        {
            newPosition = new Vector3(newPosition.x + (delta.x / 2), newPosition.y, newPosition.z);
            // The left edge grows when dragged in negative x, the right edge in positive x.
            newSize = resizingLeft ? new Vector2(newSize.x - delta.x, newSize.y) : new Vector2(newSize.x + delta.x, newSize.y);

            // Children are moved only while the width stays above 2, the same limit used to apply
            // the size.
            if (newSize.x > 2)
            {
                for (int i = 0; i < notesParentInSection.childCount; i++)
                {
                    Vector3 initialChildPos = initialChildPositions[i];
                    // Offsets each child by half the size change so its world position stays put
                    // while the centre moves; in the example above, children shift by +0.5.
                    initialChildPos = resizingLeft ? new Vector3(initialChildPositions[i].x - ((initialSize.x - newSize.x) / 2), initialChildPos.y, initialChildPos.z) : new Vector3(initialChildPositions[i].x + ((initialSize.x - newSize.x) / 2), initialChildPos.y, initialChildPos.z);
                    notesParentInSection.GetChild(i).localPosition = initialChildPos;
                }
            }
        }

        if (resizingBottom || resizingTop)
        {
            newPosition = new Vector3(newPosition.x, newPosition.y + (delta.y / 2), newPosition.z);
            // The bottom edge grows when dragged in negative y, the top edge in positive y.
            newSize = resizingBottom ? new Vector2(newSize.x, newSize.y - delta.y) : new Vector2(newSize.x, newSize.y + delta.y);

            if (newSize.y > 2)
            {
                for (int i = 0; i < notesParentInSection.childCount; i++)
                {
                    Vector3 initialChildPos = initialChildPositions[i];
                    // Same compensation on y, keeping children fixed in world space while the
                    // centre moves by delta.y / 2.
                    initialChildPos = resizingBottom ? new Vector3(initialChildPos.x, initialChildPositions[i].y - ((initialSize.y - newSize.y) / 2), initialChildPos.z) : new Vector3(initialChildPos.x, initialChildPositions[i].y + ((initialSize.y - newSize.y) / 2), initialChildPos.z);
                    notesParentInSection.GetChild(i).localPosition = initialChildPos;
                }
            }
        }
        // The new size is applied only when a resized axis stays above 2 units, so the section
        // cannot collapse.
        if ((newSize.x > 2 && (resizingLeft || resizingRight)) || (newSize.y > 2 && (resizingTop || resizingBottom)))
        {
            gameObject.transform.localPosition = newPosition;
            sectionCollider.size = newSize;
            areaCenterRenderer.size = newSize;
            // Name label spans the width and sits 0.1 above the top edge.
            sectionName.sizeDelta = new Vector2(sectionCollider.size.x, sectionName.sizeDelta.y);
            sectionName.transform.localPosition = new Vector2(0, newSize.y / 2 + 0.1f);

            sectionProperties.position = newPosition;
            sectionProperties.size = newSize;
            sectionMask.localScale = newSize;

            // Stored child positions are rewritten from the shifted children so the saved layout
            // matches the screen.
            for (int i = 0; i < notesParentInSection.childCount; i++)
            {
                sectionProperties.childrenInformation.positionList[i] = notesParentInSection.GetChild(i).localPosition;
            }

            // The fifth flag is set only when the section has children, whose positions changed
            // too.
            sectionManager.SendUpdatedSection(sectionProperties, false, false, true, true, sectionProperties.childrenInformation.iDList.Count > 0, false, false);
        }

    }
    private void CheckSectionInteractable()
    {
        // The id's first '#'-separated part is compared with the member id, e.g. "abc#1" gives
        // "abc".
        string[] idSplit = sectionProperties.id.Split("#");
        // Interactable for the owner or a role with section rights, and only while not already
        // picked.
        if ((sectionManager.gameManager.idMember == idSplit[0] || sectionManager.gameManager.userRole.sectionInteraction) && !sectionProperties.isPicked) sectionInteractable = true;
        else sectionInteractable = false;
    }

    /// <summary>
    /// Finds objects fully inside this section and which section, if any, lies under the cursor,
    /// then fills the add and remove queues.
    /// </summary>
    private void CheckRaycastWithSectionObject()
    {

        int layerMask = LayerMask.GetMask("Section", "Note");

        // Collects Section and Note colliders overlapping a box the size of this section, placed
        // at its transform position.
        Collider2D[] objects = Physics2D.OverlapBoxAll(transform.position, sectionCollider.size, 0, layerMask);

        Bounds sectionBounds = sectionCollider.bounds;
        Debug.Log($"📏 Section Bounds: Min({sectionBounds.min}), Max({sectionBounds.max})");

        foreach (Collider2D obj in objects)
        {
            if (obj.gameObject != gameObject)
            {
                Bounds objBounds = obj.bounds;
                Debug.Log($"🔍 Vérification Objet: {obj.name}, Min({objBounds.min}), Max({objBounds.max})");

                // Only objects whose bounds lie entirely within this section's bounds are treated
                // as contained.
                if (sectionBounds.min.x <= objBounds.min.x && sectionBounds.max.x >= objBounds.max.x &&
                sectionBounds.min.y <= objBounds.min.y && sectionBounds.max.y >= objBounds.max.y)
                {
                    Debug.Log("✅ " + obj.name + " est entièrement contenu !");
                    // Skips objects already queued or already inside this section.
                    if (!tempChildrensToAdd.Contains(obj.gameObject) && !obj.transform.IsChildOf(notesParentInSection))
                    {
                        Debug.Log("💡 Try to add children !");
                        tempChildrensToAdd.Add(obj.gameObject);
                        Debug.Log($"🔍 Check if {obj.transform.parent} != {defaultNoteParent} and {obj.transform.parent} != {defaultSectionParent} ");
                        // An object currently inside another section is also queued for removal
                        // there, so it leaves that section when queues are processed.
                        if (obj.transform.parent != defaultNoteParent && obj.transform.parent != defaultSectionParent)
                        {
                            Debug.Log("🔧 Try to remove children !");
                            obj.transform.parent.GetComponentInParent<SectionObject>().tempChildrensToRemove.Add(obj.gameObject);
                        }
                    }
                }
                else
                {
                    Debug.Log("❌ " + obj.name + " est partiellement ou pas contenu !");
                }
            }
        }
        if (notesParentInSection.childCount > 0)
        {
            Debug.Log($"⏳ Check childCount : {notesParentInSection.childCount} and objects length : {objects.Length}");

            for (int i = 0; i < notesParentInSection.childCount; i++)
            {
                Debug.Log($"⚠️ Check if objects tab doesn't contains {notesParentInSection.GetChild(i).transform.name} : {!objects.Contains(notesParentInSection.GetChild(i).GetComponent<Collider2D>())} !");
                // Current children not found by the overlap test have moved out and are queued for
                // removal.
                if (!objects.Contains(notesParentInSection.GetChild(i).GetComponent<Collider2D>()))
                {
                    Debug.Log("🛠️ suppression de l'enfant " + notesParentInSection.GetChild(i).name + " ");
                    tempChildrensToRemove.Add(notesParentInSection.GetChild(i).gameObject);
                }
            }
        }

        Vector2 mousePosition = cam.ScreenToWorldPoint(Input.mousePosition);
        // A zero-direction ray acts as a point query at the cursor, limited to layer mask 64.
        RaycastHit2D[] hitObjects = Physics2D.RaycastAll(mousePosition, Vector2.zero, Mathf.Infinity, 64);

        bool havePassedOnSection = false;

        foreach (RaycastHit2D hitObject in hitObjects)
        {
            if (hitObject.collider.gameObject != this.gameObject)
            {
                // If the section under the cursor is being pulled into this one, this section is
                // not placed inside it, and the no-section case below is skipped.
                if (tempChildrensToAdd.Contains(hitObject.collider.gameObject)) return;
                Debug.Log(" objet touché : " + hitObject.collider.GetComponent<SectionObject>().sectionProperties.id);

                // Marks that a section lies under the cursor, so the top-level fallback below is
                // skipped.
                havePassedOnSection = true;

                Transform tempObjParent = hitObject.collider.transform;
                // Moving from one section to another queues removal from the old container and
                // addition to the new one.
                if (actualSectionParent != defaultSectionParent && actualSectionParent != tempObjParent)
                {
                    switchingSectionParent = tempObjParent;
                    if (!actualSectionParent.GetComponentInParent<SectionObject>().tempChildrensToRemove.Contains(this.gameObject)) actualSectionParent.GetComponentInParent<SectionObject>().tempChildrensToRemove.Add(this.gameObject);
                    if (!switchingSectionParent.GetComponentInParent<SectionObject>().tempChildrensToAdd.Contains(this.gameObject)) switchingSectionParent.GetComponentInParent<SectionObject>().tempChildrensToAdd.Add(this.gameObject);
                }
                else if (actualSectionParent == defaultSectionParent) 
                {
                    // From top level, the section under the cursor becomes the container and
                    // queues this section for addition.
                    actualSectionParent = hitObject.collider.GetComponent<SectionObject>().notesParentInSection;
                    if (!actualSectionParent.GetComponentInParent<SectionObject>().tempChildrensToAdd.Contains(this.gameObject)) actualSectionParent.GetComponentInParent<SectionObject>().tempChildrensToAdd.Add(this.gameObject);
                }
                // Only the first hit other than this section is considered.
                break;
            }
        }
        // Released over empty space while inside a section: queues removal from that section.
        if (!havePassedOnSection)
        {
            Debug.Log("aucun objet touché");
            if (actualSectionParent != defaultSectionParent)
            {
                if (!actualSectionParent.GetComponentInParent<SectionObject>().tempChildrensToRemove.Contains(this.gameObject)) actualSectionParent.GetComponentInParent<SectionObject>().tempChildrensToRemove.Add(this.gameObject);
            }
        }
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log("enter :" + movementMagnitude);
        // Contacts while not being dragged are ignored.
        if (movementMagnitude == 0) return;
        if (other.name == "Section(Clone)")
        {
            Debug.Log("in");
            // While passing over another instantiated section, z is set to that section's z plus
            // 0.1.
            transform.position = new Vector3(transform.position.x, transform.position.y, other.transform.position.z + 0.1f);
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {
        Debug.Log("exit :" + movementMagnitude);
        if (movementMagnitude == 0) return;
        if (other.name == "Section(Clone)")
        {
            Debug.Log("out");
            // On leaving that section, z is set to its z minus 0.1.
            transform.position = new Vector3(transform.position.x, transform.position.y, other.transform.position.z - 0.1f);
        }
    }


    /// <summary>
    /// Puts a note or section into this section, identified by instance name; the id list and
    /// position list are appended together so index i refers to the same child in both.
    /// </summary>
    private void SetObjectToSection(GameObject objectToSet, bool receiveSection)
    {
        if (objectToSet.name == "note(Clone)")
        {
            // A note already inside a section is not added again.
            if (objectToSet.GetComponent<NoteMovement>().noteInSection) return;
            if (!defaultNoteParent)
            {
                // Falls back to a scene lookup when the default note container was not set.
                defaultNoteParent = GameObject.Find("--- NOTES ---").transform;
            }

            NewNoteProperties note = objectToSet.GetComponent<NoteGestion>().note;

            if (!sectionProperties.childrenInformation.iDList.Contains(note.id))
            {
                sectionProperties.childrenInformation.iDList.Add(note.id);

                objectToSet.transform.SetParent(notesParentInSection);
                // Notes sit at z -0.0001 inside a section.
                objectToSet.transform.localPosition = new Vector3(objectToSet.transform.localPosition.x, objectToSet.transform.localPosition.y, -0.0001f);
                sectionProperties.childrenInformation.positionList.Add(objectToSet.transform.localPosition);
                note.parentId = sectionProperties.id;
                note.position = objectToSet.transform.localPosition;
                objectToSet.GetComponent<NoteMovement>().actualZAxis = objectToSet.transform.localPosition.z;

                // Local change: sends this section, then a note update whose x and y are rounded
                // to two decimals, e.g. 1.236 becomes 1.24.
                if (!receiveSection)
                {
                    sectionManager.SendUpdatedSection(sectionProperties, false, false, false, false, true, false, false);
                    JObject jsonObject = new JObject();
                    jsonObject["id"] = note.id;
                    jsonObject["position"] = new JObject
                        {
                            ["x"] = (float)System.Math.Round(note.position.x, 2),
                            ["y"] = (float)System.Math.Round(note.position.y, 2),
                            ["z"] = note.position.z,
                        };
                    jsonObject["parentId"] = sectionProperties.id;
                    sectionManager.newNoteSystemManager.SendNote("update note", jsonObject.ToString());
                }
            }
            else
            {
                if (receiveSection)
                {
                    objectToSet.transform.SetParent(notesParentInSection);

                    // Already listed and received from elsewhere: reparents and restores the
                    // stored position found at the id's index.
                    objectToSet.transform.localPosition = sectionProperties.childrenInformation.positionList[sectionProperties.childrenInformation.iDList.IndexOf(objectToSet.GetComponent<NoteGestion>().note.id)];
                }
            }
            objectToSet.GetComponent<NoteMovement>().noteInSection = true;
            objectToSet.GetComponent<NoteMovement>().actualSectionObject = this;

            // Refreshes the note's entry in the note list view.
            sectionManager.newNoteSystemManager.noteViewManager.UpdateNoteInList(note);
        }
        if (objectToSet.name == "Section(Clone)")
        {
            SectionObject tempSectionObject = objectToSet.GetComponent<SectionObject>();
            // A section already inside another one is not added again.
            if (tempSectionObject.inSection) return;

            if (!sectionProperties.childrenInformation.iDList.Contains(tempSectionObject.sectionProperties.id))
            {
                sectionProperties.childrenInformation.iDList.Add(tempSectionObject.sectionProperties.id);

                objectToSet.transform.SetParent(notesParentInSection);
                // Nested sections sit at z -0.1, the value OnMouseDrag uses while inSection is
                // true.
                objectToSet.transform.localPosition = new Vector3(objectToSet.transform.localPosition.x, objectToSet.transform.localPosition.y, -0.1f);

                sectionProperties.childrenInformation.positionList.Add(objectToSet.transform.localPosition);

                tempSectionObject.sectionProperties.parentId = sectionProperties.id;
                tempSectionObject.sectionProperties.position = objectToSet.transform.localPosition;

                if (!receiveSection)
                {
                    sectionManager.SendUpdatedSection(tempSectionObject.sectionProperties, false, false, false, true, false, false, true);
                }
            }
            else
            {
                if (receiveSection)
                {
                    objectToSet.transform.SetParent(notesParentInSection);

                    objectToSet.transform.localPosition = sectionProperties.childrenInformation.positionList[sectionProperties.childrenInformation.iDList.IndexOf(objectToSet.GetComponent<SectionObject>().sectionProperties.id)];
                }
            }
            objectToSet.GetComponent<SectionObject>().inSection = true;
            // The nested section now treats this section's container as its parent.
            objectToSet.GetComponent<SectionObject>().actualSectionParent = notesParentInSection;
        }
        if (!sectionManager)
        {
            // Looked up again because sectionManager is only set in Start, which may not have run
            // on this object yet.
            sectionManager = FindFirstObjectByType<SectionManager>();
        }
        // Sends this section's updated child lists for local changes; the note branch has already
        // sent it once.
        if (!receiveSection) sectionManager.SendUpdatedSection(sectionProperties, false, false, false, false, true, false, false);
    }

    /// <summary>
    /// Mirrors SetObjectToSection: detaches a note or section, returns it to the default container,
    /// and clears its parent id.
    /// </summary>
    private void RemoveObjectFromSection(GameObject objectToRemove, bool receiveSection)
    {
        if (objectToRemove.name == "note(Clone)")
        {
            NewNoteProperties note = objectToRemove.GetComponent<NoteGestion>().note;
            // Notes not marked as inside a section are left alone.
            if (!objectToRemove.GetComponent<NoteMovement>().noteInSection) return;
            if (sectionProperties.childrenInformation.iDList.Contains(note.id))
            {
                // The position is removed at the id's index before the id itself, while that index
                // is still valid.
                sectionProperties.childrenInformation.positionList.RemoveAt(sectionProperties.childrenInformation.iDList.IndexOf(note.id));
                sectionProperties.childrenInformation.iDList.Remove(note.id);

                objectToRemove.transform.SetParent(defaultNoteParent);
                // Detached notes return to z 0.
                objectToRemove.transform.localPosition = new Vector3(objectToRemove.transform.localPosition.x, objectToRemove.transform.localPosition.y, 0);

                note.parentId = string.Empty;
                note.position = objectToRemove.transform.localPosition;

                if (!receiveSection)
                {
                    sectionManager.SendUpdatedSection(sectionProperties, false, false, false, false, true, false, false);
                    JObject jsonObject = new JObject();
                    jsonObject["id"] = note.id;
                    jsonObject["position"] = new JObject
                    {
                        ["x"] = (float)System.Math.Round(note.position.x, 2),
                        ["y"] = (float)System.Math.Round(note.position.y, 2),
                        ["z"] = note.position.z,
                    };
                    jsonObject["parentId"] = string.Empty;
                    sectionManager.newNoteSystemManager.SendNote("update note", jsonObject.ToString());
                }
            }
            else
            {
                // Received from elsewhere without a stored entry: the object is only reparented.
                if (receiveSection)
                {
                    objectToRemove.transform.SetParent(defaultNoteParent);
                }
            }
            objectToRemove.GetComponent<NoteMovement>().noteInSection = false;
            objectToRemove.GetComponent<NoteMovement>().actualSectionObject = null;
            note.parentId = string.Empty;

            sectionManager.newNoteSystemManager.noteViewManager.UpdateNoteInList(note);
        }
        if (objectToRemove.name == "Section(Clone)")
        {
            // Sections not marked inSection are left alone.
            if (!objectToRemove.GetComponent<SectionObject>().inSection) return;
            if (sectionProperties.childrenInformation.iDList.Contains(objectToRemove.GetComponent<SectionObject>().sectionProperties.id))
            {
                // Same order as for notes: position first, then id, so IndexOf still finds the
                // entry.
                sectionProperties.childrenInformation.positionList.RemoveAt(sectionProperties.childrenInformation.iDList.IndexOf(objectToRemove.GetComponent<SectionObject>().sectionProperties.id));

                objectToRemove.transform.SetParent(defaultSectionParent);
                // Top-level sections sit at z 1, the value OnMouseDrag uses when not inSection.
                objectToRemove.transform.localPosition = new Vector3(objectToRemove.transform.localPosition.x, objectToRemove.transform.localPosition.y, 1f);

                sectionProperties.childrenInformation.iDList.Remove(objectToRemove.GetComponent<SectionObject>().sectionProperties.id);

                objectToRemove.GetComponent<SectionObject>().sectionProperties.parentId = string.Empty;
                objectToRemove.GetComponent<SectionObject>().sectionProperties.position = objectToRemove.transform.localPosition;

                if (!receiveSection) sectionManager.SendUpdatedSection(objectToRemove.GetComponent<SectionObject>().sectionProperties, false, false, false, false, false, false, true);
            }
            else
            {
                if (receiveSection)
                {
                    objectToRemove.transform.SetParent(defaultSectionParent);
                }
            }
            objectToRemove.GetComponent<SectionObject>().inSection = false;
            // Points the detached section back at the top-level container so its next drop starts
            // from there.
            objectToRemove.GetComponent<SectionObject>().actualSectionParent = sectionManager.sectionParent.transform;
            objectToRemove.GetComponent<SectionObject>().sectionProperties.parentId = string.Empty;
        }

        // Sends this section's updated child lists for local changes.
        if (!receiveSection) sectionManager.SendUpdatedSection(sectionProperties, false, false, false, false, true, false, false);
    }


    private IEnumerator WaitForSectionCreation()
    {
        // Waits one second after Start before clearing sectionJustCreated.
        yield return new WaitForSeconds(1);
        sectionJustCreated = false;
    }
}
