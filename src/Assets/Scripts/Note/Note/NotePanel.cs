/*
 * Places the note settings panel on screen beside the selected note. It raises the note's world
 * anchor as the camera zooms out, projects the anchor into the parent canvas and clamps the result
 * inside the screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NotePanel : MonoBehaviour
{
    public GameObject noteSettings;
    [SerializeField] private GameObject reactionBackground;
    public GameObject reactionPanel;
    public GameObject actualNote;
    public ReactionUserList reactionUserList;
    [SerializeField] private RectTransform headerTransform;

    public DebugManager debugManager;
    public Transform WorldAnchor;
    [SerializeField] private Camera Camera;
    [SerializeField] private RectTransform RectTransform;
    [SerializeField] private Canvas ParentCanvas;

    private void Awake()
    {
    }

    public void UpdatePositionPanel()
    {
        if (WorldAnchor != null && Camera != null)
        {
            // InverseLerp clamps, so orthographicSize 1 or less gives anchor y 0.6, 15 or more
            // gives 1.4, and 8 gives ratio 0.5 and y 1.0.
            float zoomRatio = Mathf.InverseLerp(1, 15, Camera.orthographicSize);
            float AnchorpositionYInterpolated = Mathf.Lerp(.6f, 1.4f, zoomRatio);

            WorldAnchor.localPosition = new Vector3(WorldAnchor.localPosition.x, AnchorpositionYInterpolated, WorldAnchor.localPosition.z);

            Vector3 screenPosition = Camera.WorldToScreenPoint(WorldAnchor.position);

            Vector2 localPoint;
            // Converting through the canvas's local space lets the panel follow the anchor
            // whatever the canvas render mode.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                ParentCanvas.transform as RectTransform, screenPosition, ParentCanvas.worldCamera, out localPoint);

            RectTransform.position = ParentCanvas.transform.TransformPoint(localPoint);

            // Clamp the panel position to not out position
            RectTransform.position = new Vector3(
            Mathf.Clamp(RectTransform.position.x, reactionBackground.activeSelf ? 200 : 100, reactionBackground.activeSelf ? Screen.width - 200 : Screen.width - 100),
            Mathf.Clamp(RectTransform.position.y, 50, reactionBackground.activeSelf ? Screen.height - headerTransform.rect.height - 50 : Screen.height - headerTransform.rect.height));

        }
    }
}
