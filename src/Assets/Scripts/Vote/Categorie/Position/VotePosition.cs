/*
 * Lets a participant place one position vote by clicking inside a panel rectangle, and later lays
 * out everyone's votes with their average. During voting, clicks on the panel and clicks forwarded
 * from VoteToken both reach HandleClick. HandleClick turns the screen point into panel-local
 * coordinates, stores them as width and height fractions in the local PositionVote, and then
 * either spawns the token or moves the existing one. For results, SpawnVote clears old tokens,
 * converts each stored fraction back to local coordinates for the current rect size, and places a
 * result marker at their mean. ShowTokenUser searches the shared tokens list to highlight one
 * user's token and show a name bubble.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;

public class VotePosition : MonoBehaviour, IPointerClickHandler
{
    #region Variables
    public Image image;
    public RectTransform rectTransform;
    public VotePhase voteManager;
    public VotePanel votePanel;

    public GameObject prefabVoteToken;
    public GameObject prefabVoteResult;
    public GameObject prefabUsernameBubble;
    private int distanceMerge = 7;

    /// <summary>
    /// Every token spawned since the last ResetToken, in spawn order; ShowTokenUser searches it by
    /// user id.
    /// </summary>
    public List<VoteToken> tokens = new List<VoteToken>();
    /// <summary>
    /// Index 0 is the normal token sprite and index 1 the highlighted one, as swapped by
    /// ShowTokenUser.
    /// </summary>
    public Sprite[] sprites = new Sprite[2];

    /// <summary>
    /// Token most recently spawned; once it is set, HandleClick moves it instead of spawning
    /// another.
    /// </summary>
    private GameObject voteToken;
    private GameObject voteAverage;
    /// <summary>
    /// Token currently drawn with the highlight sprite, kept so the next ShowTokenUser call can
    /// restore it.
    /// </summary>
    private GameObject highLightToken;
    private GameObject usernameBubble;
    private UserBubbleManager userBubbleManager;

    #endregion Variables

    void Start()
    {
    }

    #region Launchers

    public void SetPanel(VotePanel panel)
    {
        votePanel = panel;
    }

    public void SetVoteManager(VotePhase manager)
    {
        voteManager = manager;
    }

    public void SetUserBubbleManager(UserBubbleManager manager)
    {
        userBubbleManager = manager;
    }


    #endregion Launchers


    /// <summary>
    /// Clicks are ignored outside the voting phase; HandleClick checks the phase again because
    /// VoteToken calls it directly.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
            if (voteManager.voteTime == VoteTime.VOTING)
                HandleClick(eventData);
    }

    public void HandleClick(PointerEventData eventData)
    {
        if (voteManager.voteTime == VoteTime.VOTING)
        {
            // Once the panel records the vote as cast, further clicks cannot move it.
            if (votePanel.hasVoted) { return; }
            
            Vector2 localCursor;

            // Converts the screen point to coordinates relative to the panel's pivot; a false
            // result means the point could not be projected onto the rect's plane.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localCursor))
            {
                UserLogManager.Instance.AddLog("Not in rect");
                return;
            }

            var rect = this.rectTransform.rect;

            // A projected point can still lie outside the rect, so it is checked against the rect
            // bounds.
            if (!rect.Contains(localCursor))
            {
                UserLogManager.Instance.AddLog("Not contain");
                return;
            }

            PositionVote myPositionVote = votePanel.myVote as PositionVote;

            if (myPositionVote != null)
            {
                // Stores the click as fractions of the rect size: a click at local (50, -25) on a
                // 200 by 100 rect becomes (0.25, -0.25).
                myPositionVote.voteData = GetRelativePosition(localCursor, rect.width, rect.height);
            }


            // The first click creates the token; later clicks replay its shrink, move and grow
            // sequence at the new point and hand it the updated vote.
            if (!voteToken)
            {
                SpawnVoteToken(localCursor);
            }
            else
            {
                voteToken.GetComponent<VoteToken>().LaunchBothAnimation(localCursor, votePanel.myVote);
            }
        }
    }

    #region SpawnVoteToken

    /// <summary>
    /// Rebuilds the results view: old tokens are cleared first so repeated calls do not stack
    /// markers, then one token per position vote and one average marker are spawned.
    /// </summary>
    public void SpawnVote(List<Vote> votes)
    {
        ResetToken();

        foreach (Vote vote in votes)
        {
            SpawnVoteToken(vote);
        }

        SpawnVoteResult(GetAveragePosition(votes)); 
    }

    /// <summary>
    /// Spawns the local participant's token at a panel-local point and enables the validate and
    /// add-comment buttons now that a position exists.
    /// </summary>
    public void SpawnVoteToken(Vector2 position)
    {
        voteToken = Instantiate(prefabVoteToken, transform);

        RectTransform rectTransform = voteToken.GetComponent<RectTransform>();

        rectTransform.anchoredPosition = position;
        voteToken.GetComponent<VoteToken>().voteData.Add(votePanel.myVote);
        tokens.Add(voteToken.GetComponent<VoteToken>());

        votePanel.buttonManager.SetInteractValidateVoteBtn(true);
        votePanel.buttonManager.SetInteractAddCommentBtn(true);
    }

    /// <summary>
    /// Spawns a result token for another vote and skips non-position votes; voteToken is
    /// overwritten too, so it ends up referring to the last token spawned.
    /// </summary>
    public void SpawnVoteToken(Vote vote)
    {
        PositionVote positionVote = vote as PositionVote;

        if (positionVote == null) { return; }

        voteToken = Instantiate(prefabVoteToken, transform);

        RectTransform rectTransform = voteToken.GetComponent<RectTransform>();

        rectTransform.anchoredPosition = GetAbsolutePosition(positionVote.voteData, this.rectTransform.rect.width, this.rectTransform.rect.height);
        voteToken.GetComponent<VoteToken>().voteData.Add(vote);
        tokens.Add(voteToken.GetComponent<VoteToken>());
    }

    bool IsWithinRange(Vector2 position, Vector2 target, float range)
    {
        float widthInEditor = rectTransform.rect.width / 500;
        float heightInEditor = rectTransform.rect.height / 500;
        float scaledRangeX = range * widthInEditor;
        float scaledRangeY = range * heightInEditor;

        return Mathf.Abs(position.x - target.x) <= range && Mathf.Abs(position.y - target.y) <= range;
    }    
    /// <summary>
    /// Averages local positions for the current rect size: fractions (0.2, 0.4) and (0.6, 0.0) on a
    /// 100 by 100 rect give (20, 40) and (60, 0), which average to (40, 20).
    /// </summary>
    public Vector2 GetAveragePosition(List<Vote> votes)
    {
        Vector2 averagePosition = new Vector2(0, 0);
        int count = 0;

        foreach (var vote in votes)
        {
            PositionVote positionVote = vote as PositionVote;

            if (positionVote != null)
            {
                averagePosition += GetAbsolutePosition(positionVote.voteData, this.rectTransform.rect.width, this.rectTransform.rect.height);
                count++;
            }
        }
        // With no position votes, this guard avoids dividing by zero and the result stays (0, 0),
        // the pivot.
        if (count > 0)
            averagePosition = averagePosition / count;

        return averagePosition;
    }

    public void SpawnVoteResult(Vector2 position)
    {
        voteAverage = Instantiate(prefabVoteResult, transform);

        RectTransform rectTransform = voteAverage.GetComponent<RectTransform>();

        rectTransform.anchoredPosition = position;
    }
    #endregion SpawnVoteToken

    #region Manager
    /// <summary>
    /// Highlights the token of the given user and shows their name; an id of -1 only clears the
    /// previous highlight and bubble.
    /// </summary>
    public void ShowTokenUser(int id, string name)
    {

        // The previously highlighted token goes back to the normal sprite before anything else
        // happens.
        if (highLightToken)
            highLightToken.GetComponent<Image>().sprite = sprites[0];
    
        // Moving the average marker to the end of the sibling order draws it over the tokens; a
        // token highlighted later in this call is moved above it.
        if (voteAverage)
            voteAverage.transform.SetAsLastSibling();


        if (usernameBubble)
            Destroy(usernameBubble);

        if (id == -1) { return; }

        usernameBubble = Instantiate(prefabUsernameBubble, transform);

        // An anchoredPosition of (0, half the panel height) offsets the bubble along y from its
        // anchor.
        usernameBubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GetComponent<RectTransform>().rect.height / 2);

        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;

        // Falls back to a scene search when no manager was passed in through SetUserBubbleManager.
        if (!userBubbleManager)
            userBubbleManager = FindObjectOfType<UserBubbleManager>();

        // Registering the bubble lets UserBubbleManager.RemoveUsernameBubble destroy it, because
        // it is parented to this panel rather than to the manager.
        userBubbleManager.SetUsernameBubble(usernameBubble);

        // Turns on the touch detector, whose next click clears this highlight.
        votePanel.touchDetector.SetActive(true);

        bool found = false;

        // Only the first token holding a vote from this user is highlighted; the found flag breaks
        // out of both loops.
        foreach (VoteToken token in tokens)
        {
            foreach (Vote vote in token.voteData)
            {
                PositionVote positionVote = vote as PositionVote;
                if (positionVote != null)
                {
                    if (positionVote.idUser == id)
                    {
                        token.transform.SetAsLastSibling();
                        token.GetComponent<Image>().sprite = sprites[1]; 
                        highLightToken = token.gameObject;
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                break; 
            }
        }
    }

    /// <summary>
    /// Each VoteToken child plays its disappear animation and destroys itself afterwards, while the
    /// average marker is destroyed at once.
    /// </summary>
    public void ResetToken()
    {
        foreach(Transform child in transform)
        {
            child.GetComponent<VoteToken>()?.LaunchAnimationDestroy();
        }

        voteToken = null;
        if (voteAverage) Destroy(voteAverage);
        voteAverage = null;
        highLightToken = null;

        // The list is emptied immediately, although tokens are still animating out, so
        // ShowTokenUser no longer finds them.
        tokens.Clear();
    }

    #endregion Manager

    #region Utils

    /// <summary>
    /// Turns a panel-local point into fractions of the given size; a width or height of zero would
    /// give infinities.
    /// </summary>
    public Vector2 GetRelativePosition(Vector2 position, float width, float height)
    {
        RectTransform rectTransform = image.GetComponent<RectTransform>();
        var rect = rectTransform.rect;

        return new Vector2(position.x / width, position.y / height);
    }

    /// <summary>
    /// Inverse of GetRelativePosition for the given size: (0.25, -0.25) on a 400 by 200 rect gives
    /// (100, -50).
    /// </summary>
    public Vector2 GetAbsolutePosition(Vector2 position, float width, float height)
    {
        RectTransform rectTransform = image.GetComponent<RectTransform>();
        var rect = rectTransform.rect;

        return new Vector2(position.x * width, position.y * height);
    }
    #endregion

}
