/*
 * Pans and zooms an orthographic camera over a sprite map through Input System drag and scroll
 * actions, keeping the view inside the map. A drag stores the world point under the cursor, and a
 * per-frame coroutine moves the camera so that point stays under the cursor; scrolling steps the
 * orthographic size. After each move, a selection box collider is resized to the visible area and
 * any open note or section panels are repositioned. Flags let other code lock panning, zooming and
 * interaction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;


public class CameraController : MonoBehaviour
{
    [SerializeField] private SpriteRenderer mapRenderer;
    private CameraControls controls;

    /// <summary>
    /// zoomStep is the fixed change in orthographic size per scroll event; minZoom and maxZoom
    /// bound that size.
    /// </summary>
    public float zoomStep = 0.3f, zoomSpeed = 0.1f, minZoom = 1, maxZoom = 15;

    private float mapMinX, mapMaxX, mapMinY, mapMaxY;

    [SerializeField] private BoxCollider2D selectionManagerBoxCollider;
    [SerializeField] private NotePanel notePanel;
    [SerializeField] private SectionPanel sectionPanel;

    [SerializeField] private bool canMove = true;
    [SerializeField] private bool canZoom = true;
    [SerializeField] private bool canInteract = true;
    
    /// <summary>
    /// Collider size per unit of orthographic size, taken at start; for example, a collider 20 wide
    /// at size 5 gives 4, so at size 8 the collider becomes 32 wide.
    /// </summary>
    private float ratioX;
    private float ratioY;

    public Camera mainCamera;

    private Coroutine moveCoroutine;
    private Vector3 dragOrigin;

    public MultiRaycasterCheck raycasterCheck;

    public MultipleNoteMovementManager multipleNoteMovementManager;
    private GameManager gameManager;
    private float scroll;

    // Setup controls
    void Awake()
    {
        controls = new CameraControls();
        // Controls are created in Awake because OnEnable, which enables them, runs before Start.
        if (mainCamera == null) mainCamera = Camera.main;
    }

    private void OnEnable()
    {
        controls.Enable();
    }

    private void OnDisable()
    {
        controls.Disable();
    }

    private void Start()
    {
        // Map edges in world units from the renderer's centre and bounds, read once, so later map
        // moves or resizes aren't followed.
        mapMinX = mapRenderer.transform.position.x - mapRenderer.bounds.size.x / 2f;
        mapMaxX = mapRenderer.transform.position.x + mapRenderer.bounds.size.x / 2f;
        mapMinY = mapRenderer.transform.position.y - mapRenderer.bounds.size.y / 2f;
        mapMaxY = mapRenderer.transform.position.y + mapRenderer.bounds.size.y / 2f;

        ratioX = selectionManagerBoxCollider.size.x / mainCamera.orthographicSize;
        ratioY = selectionManagerBoxCollider.size.y / mainCamera.orthographicSize;

        controls.Move.MoveMouse.started += _ => MoveStart();
        controls.Move.MoveMouse.canceled += _ => MoveEnd();
        controls.Zoom.ZoomMouse.performed += context => OnCameraZoom(context);

        gameManager = FindObjectOfType<GameManager>();
    }

    private void MoveStart()
    {
        if (!canMove) return;
        // Presses that start over UI don't pan, so dragging inside panels leaves the camera still.
        if (raycasterCheck.IsPointerOverAnyUI(Input.mousePosition))
        {
            return;
        }

        dragOrigin = mainCamera.ScreenToWorldPoint(Input.mousePosition);

        moveCoroutine = StartCoroutine(MoveDetection());
    }

    private void MoveEnd()
    {
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
    }

    private IEnumerator MoveDetection()
    {
        // Runs each frame until MoveEnd stops it or panning is disabled.
        while (GetCanMove())
        {
            // dragOrigin stays fixed, so shifting the camera by this gap brings the grabbed point
            // back under the cursor; for example, origin x 5 with the cursor now at x 4 moves the
            // camera by +1.
            Vector3 difference = dragOrigin - mainCamera.ScreenToWorldPoint(Input.mousePosition);
            mainCamera.transform.position = ClampCamera(mainCamera.transform.position + difference);
            UpdatePanels();
            yield return null;
        }
    }

    public void OnCameraZoom(InputAction.CallbackContext context)
    {
        if (!canZoom) return;
        if (raycasterCheck.IsPointerOverAnyUI(Input.mousePosition))
        {
            return;
        }

        if (context.phase == InputActionPhase.Performed)
        {
            float zoomDelta = context.ReadValue<float>();
            ApplyZoom(zoomDelta * zoomSpeed);
        }
    }

    private void ApplyZoom(float zoomDelta)
    {
        float newScroll = 0f;

        if (zoomDelta != 0)
        {
            // Only the sign matters: a wheel value of 120 times zoomSpeed still gives one step of
            // 0.3, and a positive step zooms in by shrinking the size.
            newScroll = zoomDelta / Mathf.Abs(zoomDelta) * zoomStep;
        }

        mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize - newScroll, minZoom, maxZoom);
        // Re-clamps because a larger view can cross the map edges without the camera moving.
        mainCamera.transform.position = ClampCamera(mainCamera.transform.position);

        UpdatePanels();
    }

    public void UpdatePanels()
    {
        // Keeps the selection collider centred on the camera and scaled with the zoom.
        selectionManagerBoxCollider.offset = mainCamera.transform.position;
        selectionManagerBoxCollider.size = new Vector2(mainCamera.orthographicSize * ratioX, mainCamera.orthographicSize * ratioY);

        // Panels are repositioned only while visible.
        if (notePanel.noteSettings.activeSelf || notePanel.reactionPanel.activeSelf)
            notePanel.UpdatePositionPanel();

        if (sectionPanel.sectionSettings.gameObject.activeSelf)
            sectionPanel.UpdatePositionPanel();
    }

    public Vector3 ClampCamera(Vector3 targetPosition)
    {
        // The half-height is the orthographic size and the half-width is that times the aspect;
        // for example, a map spanning x -20 to 20 at size 5 and aspect 2 limits the centre x to
        // -10..10. Z is always set to -100.
        float camHeight = mainCamera.orthographicSize;
        float camWidth = camHeight * mainCamera.aspect;

        float minX = mapMinX + camWidth;
        float maxX = mapMaxX - camWidth;
        float minY = mapMinY + camHeight;
        float maxY = mapMaxY - camHeight;

        float newX = Mathf.Clamp(targetPosition.x, minX, maxX);
        float newY = Mathf.Clamp(targetPosition.y, minY, maxY);

        return new Vector3(newX, newY, -100f);
    }

    public void MoveCamWithObject()
    {
        float deltaX = 0, deltaY = 0;

        // Within 100 pixels of an edge, the camera moves 1% of the orthographic size per call, so
        // it scrolls faster when zoomed out.
        if (Input.mousePosition.x > Screen.width - 100 || Input.mousePosition.x < 100)
        {
            deltaX = ((Input.mousePosition.x > Screen.width - 100) ? .01f : -.01f) * mainCamera.orthographicSize;
        }

        if (Input.mousePosition.y > Screen.height - 100 || Input.mousePosition.y < 100)
        {
            deltaY = ((Input.mousePosition.y > Screen.height - 100) ? .01f : -.01f) * mainCamera.orthographicSize;
        }

        mainCamera.transform.Translate(deltaX, deltaY, 0);
        mainCamera.transform.position = ClampCamera(mainCamera.transform.position);

        // Keeps the note-movement selection collider centred on the camera.
        multipleNoteMovementManager.selectionManagerCollider.offset = mainCamera.transform.position;

        // The cursor shows one of eight scroll directions; with no edge reached, it is left
        // unchanged.
        if (deltaX < 0 && deltaY < 0)
        {
            gameManager.cursorManager.SetCursor((int)CursorType.ScrollDownLeft);
        }
        else if (deltaX < 0 && deltaY > 0)
        {
            gameManager.cursorManager.SetCursor((int)CursorType.ScrollUpLeft);
        }
        else if (deltaX > 0 && deltaY < 0)
        {
            gameManager.cursorManager.SetCursor((int)CursorType.ScrollDownRight);
        }
        else if (deltaX > 0 && deltaY > 0)
        {
            gameManager.cursorManager.SetCursor((int)CursorType.ScrollUpRight);
        }
        else if (deltaX < 0 && deltaY == 0)
        {
            gameManager.cursorManager.SetCursor((int)CursorType.ScrollLeft);
        }
        else if (deltaX > 0 && deltaY == 0)
        {
            gameManager.cursorManager.SetCursor((int)CursorType.ScrollRight);
        }
        else if (deltaY < 0 && deltaX == 0)
        {
            gameManager.cursorManager.SetCursor((int)CursorType.ScrollDown);
        }
        else if (deltaY > 0 && deltaX == 0)
        {
            gameManager.cursorManager.SetCursor((int)CursorType.ScrollUp);
        }
    }

    public bool GetCanMove()
    {
        return canMove;
    }

    public void SetCanMove(bool value)
    {
        canMove = value;
    }

    public bool GetCanZoom()
    {
        return canZoom;
    }

    public void SetCanZoom(bool value)
    {
        canZoom = value;
    }

    public bool GetCanInteract()
    {
        return canInteract;
    }

    public void SetCanInteract(bool value)
    {
        canInteract = value;
    }

    /// <summary>
    /// Leaves canInteract untouched, unlike SetAllInteraction.
    /// </summary>
    public void SetAllMovement(bool value)
    {
        SetCanMove(value);
        SetCanZoom(value);
    }

    public void SetAllInteraction(bool value)
    {
        SetCanMove(value);
        SetCanZoom(value);
        SetCanInteract(value);
    }
}
