/*
 * Clickable icon for one vote viewer, identified by id, that toggles that viewer through
 * VoteViewerManager and changes its tint to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IconVoteViewer : MonoBehaviour, IPointerClickHandler
{
    public int id { get; set; }
    public VoteViewerManager voteViewerManager { get; set; }
    private bool isSelected = false;
    public Image voteIcon;
    public List<Sprite> listIcon;

    /// <summary>
    /// Maps the model type to listIcon entries 0 to 2, so the list needs at least three sprites;
    /// unknown types reuse the first.
    /// </summary>
    public void SetImageIcon(VoteModelType type)
    {
        switch (type)
        {
            case VoteModelType.SWOT:
                voteIcon.sprite = listIcon[0];
                break;
            case VoteModelType.KANO:
                voteIcon.sprite = listIcon[1];

                break;
            case VoteModelType.YN:
                voteIcon.sprite = listIcon[2];

                break;
            default:
                voteIcon.sprite = listIcon[0];
                break;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Selection lives only in this private flag, so each click alternates between show and
        // unshow.
        isSelected = !isSelected;

        if (isSelected) {
            voteViewerManager.ShowVoteViewer(id);
            // A selected icon gets the selection tint; a deselected one goes back to plain white.
            voteIcon.color = new Color32(000,176,80, 255);
        } else {
            voteViewerManager.UnshowVoteViewer(id);
            voteIcon.color = new Color32(255,255,255, 255);
        }
    }
}
