/*
 * Lets the user drag a vote container and mirrors the drag over the socket. The start of the drag,
 * each changed step and the end each send a moveVoteViewer request with the container id, its
 * anchored position and isMoving. Other clients apply the request through
 * VoteViewerCollector.MoveVoteViewer, which also stores the position this script compares against.
 * Pressing on the container stops camera movement until release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VoteViewerMovement : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform parentRectTransform;
    private Canvas canvas;
    private Vector2 offset;

    private CameraController cameraController;

    public VoteViewerManager voteViewerManager;

    private WS_Client wsClient;

    private void Awake()
    {
        // The dragged rect is this object's parent, assigned here and replacing any inspector
        // value.
        parentRectTransform = transform.parent.GetComponent<RectTransform>();

        canvas = GetComponentInParent<Canvas>();

        cameraController = FindObjectOfType<CameraController>();

        wsClient = FindObjectOfType<WS_Client>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        #region Validation
        if (!cameraController.GetCanInteract()) return;
        #endregion

        Vector2 localPointerPosition;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition))
        {
            // Keeps the grab point under the pointer: an anchored position of (100, 50) with the
            // pointer at (120, 40) gives an offset of (-20, 10), so a later pointer at (130, 45)
            // places the rect at (110, 55).
            offset = parentRectTransform.anchoredPosition - localPointerPosition;
            voteViewerManager.isMoving = true;
            var wrapper = new VoteViewerMovementData
            {
                id = voteViewerManager.id,
                position = parentRectTransform.anchoredPosition,
                isMoving = voteViewerManager.isMoving,
            };

            wsClient.CreateRequest("moveVoteViewer", JsonUtility.ToJson(wrapper));
        }    
    }

    public void OnDrag(PointerEventData eventData)
    {
        #region Validation
        if (!cameraController.GetCanInteract()) return;
        #endregion

        Vector2 localPointerPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition))
        {
            parentRectTransform.anchoredPosition = localPointerPosition + offset;

            // Sends only when the position rounded to whole units differs from manager.position,
            // which changes when a move message is applied. With manager.position at (10.2, 5), a
            // drag to (10.4, 5) sends nothing.
            if(System.Math.Round(voteViewerManager.position.x,0) != System.Math.Round(parentRectTransform.anchoredPosition.x,0) || 
                System.Math.Round(voteViewerManager.position.y,0) != System.Math.Round(parentRectTransform.anchoredPosition.y,0))
            {
                var wrapper = new VoteViewerMovementData
                {
                    id = voteViewerManager.id,
                    position = parentRectTransform.anchoredPosition,
                    isMoving = voteViewerManager.isMoving,
                };

                wsClient.CreateRequest("moveVoteViewer", JsonUtility.ToJson(wrapper));
            }
        }
    }

    public class VoteViewerMovementData
    {
        public int id;
        public Vector2 position;
        public bool isMoving;
    }
    

    public void OnEndDrag(PointerEventData eventData)
    {
        #region Validation
        if (!cameraController.GetCanInteract()) return;
        #endregion

        // Clears isMoving and sends the final resting position so that receivers know the drag has
        // ended.
        voteViewerManager.isMoving = false;
        var wrapper = new VoteViewerMovementData
        {
            id = voteViewerManager.id,
            position = parentRectTransform.anchoredPosition,
            isMoving = voteViewerManager.isMoving,
        };

        wsClient.CreateRequest("moveVoteViewer", JsonUtility.ToJson(wrapper));
    }

    /// <summary>
    /// Unlike the drag handlers, the press and release handlers toggle camera movement without the
    /// GetCanInteract check.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        cameraController.SetAllMovement(false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        cameraController.SetAllMovement(true);
    }
}
