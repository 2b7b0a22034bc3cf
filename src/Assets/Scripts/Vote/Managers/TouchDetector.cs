/*
 * Click catcher that VotePosition turns on while a user's token is highlighted; its click clears
 * that highlight, the bubble selection, the shown comment and the comment buttons, then turns
 * itself off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchDetector : MonoBehaviour, IPointerClickHandler
{
    public VotePanel votePanel;
    public UserBubbleManager userBubbleManager;

    public void OnPointerClick(PointerEventData eventData)
    {
        votePanel.ShowTokenUser(-1);
        userBubbleManager.FindLastHighlight()?.SetHighlight(false);
        votePanel.buttonManager.SetInteractShowCommentBtn(false);
        votePanel.commentManager.ToggleUserComment(false);
        votePanel.buttonManager.SetInteractAskCommentBtn(false);
        gameObject.SetActive(false);
    }
}
