using UnityEngine;

/// <summary>
/// The settings of the section under the mouse, placed above the section (as NotePanel for the notes)
/// </summary>
public class SectionPanel : MonoBehaviour
{
    public SectionSettings sectionSettings;
    public Transform WorldAnchor;
    public BoxCollider2D sectionCollider;
    [SerializeField] private Camera Camera;
    [SerializeField] private RectTransform RectTransform;

    public void UpdatePositionPanel()
    {
        if (WorldAnchor != null && Camera != null)
        {
            Vector3 screenPosition = Camera.WorldToScreenPoint(WorldAnchor.position);

            // Clamp the panel position to not out position
            RectTransform.position = new Vector3(
                Mathf.Clamp(screenPosition.x, 100, Screen.width - 100),
                Mathf.Clamp(screenPosition.y, 50, Screen.height - 50));
        }
    }
}
