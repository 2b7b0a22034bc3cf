/*
 * Bubble for one participant that selects or deselects that participant's vote when clicked.
 * Selecting clears the previously highlighted bubble, highlights this one, has the panel highlight
 * the user's token and enables the comment buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UserBubble : MonoBehaviour, IPointerClickHandler
{
    public int id;
    public GameObject iconComment;
    public Image highlightImg;
    public Image imgUser;

    [Header("Manager")]
    private VotePanel votePanel;
    private UserBubbleManager userBubbleManager;

    void Start()
    {
        // Relies on the hierarchy: the manager is the direct parent and the VotePanel sits three
        // levels up.
        votePanel = transform.parent.parent.parent.GetComponent<VotePanel>();
        userBubbleManager = transform.parent.GetComponent<UserBubbleManager>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The highlight image doubles as the selected state, so a second click on the same bubble
        // deselects it.
        if(highlightImg.enabled)
        {
            votePanel.ShowTokenUser(-1);
            userBubbleManager.FindLastHighlight()?.SetHighlight(false);
            votePanel.commentManager.ToggleUserComment(false);
            votePanel.buttonManager.SetInteractAskCommentBtn(false);
            votePanel.buttonManager.SetInteractShowCommentBtn(false);

            return;
        }

        ShowUserResponse();
    }

    public void ShowUserResponse()
    {
        votePanel.buttonManager.SetInteractAskCommentBtn(true);
        votePanel.ShowTokenUser(id);
        // The old highlight is cleared before this one is set; in the reverse order, the search
        // would find this bubble.
        userBubbleManager.FindLastHighlight()?.SetHighlight(false);
        SetHighlight(true);
        // Show-comment is enabled only when this user's comment icon is visible.
        votePanel.buttonManager.SetInteractShowCommentBtn(iconComment.activeSelf);
    }

    public void SetId(int id)
    {
        this.id = id;
    }

    public void SetHighlight(bool active)
    {
        highlightImg.enabled = active;
    }

    public void SetImage(Sprite sprite)
    {
        imgUser.sprite = sprite;
    }

    public void SetActiveIcon(bool active)
    {
        iconComment.SetActive(active);
    }
}
