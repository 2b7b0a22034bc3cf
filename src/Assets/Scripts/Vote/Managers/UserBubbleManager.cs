/*
 * Owns the participant bubbles of a vote panel. It spawns one bubble per participant, finds the
 * selected one, updates their comment icons and removes the name bubble that VotePosition creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserBubbleManager : MonoBehaviour
{

    #region Variables
    public List<UserBubble> userBubbles = new List<UserBubble>();
    /// <summary>
    /// This name bubble lives under the VotePosition panel, not under this object, so
    /// DestroyAllChildren cannot reach it and it is tracked here instead.
    /// </summary>
    private GameObject usernameBubble;
    public GameObject prefabUserBubble;
    #endregion Variables

    // Start is called before the first frame update
    void Start()
    {

    }

    #region Launchers
    public void SetUserBubbles(List<UserBubble> userBubbles)
    {
        // Keeps the caller's list itself rather than a copy, so later Add and Clear calls change
        // that same list.
        this.userBubbles = userBubbles;
    }

    public void SetUsernameBubble(GameObject instance)
    {
        usernameBubble = instance;
    }
    #endregion Launchers

    #region Manager
    /// <summary>
    /// Returns the first highlighted bubble in list order, or null when none is highlighted.
    /// </summary>
    public UserBubble FindLastHighlight()
    {
        foreach (UserBubble userBubble in userBubbles)
        {
            if (userBubble.highlightImg.enabled)
            {
                return userBubble;
            }
        }

        return null;
    }

    public void RemoveUsernameBubble()
    {
        if (usernameBubble)
            Destroy(usernameBubble);
    }
    #endregion Manager

    #region Launchers
    public void SpawnUserBubbles(List<VoteParticipant> participants)
    {
        // Old bubbles and the name bubble are removed before new ones are added, leaving one
        // bubble per participant.
        DestroyAllChildren();
        RemoveUsernameBubble();

        foreach (VoteParticipant participant in participants)
        {
            GameObject instance = Instantiate(prefabUserBubble, transform);

            UserBubble userBubble = instance.GetComponent<UserBubble>();

            userBubble.SetId(participant.id);

            // Bubbles are added in participant order, each tagged with its participant id.
            userBubbles.Add(userBubble);
        }
    }

    public void DestroyAllChildren()
    {
        // Destroy takes effect at the end of the frame, but the list is cleared at once, so
        // lookups stop seeing old bubbles immediately.
        foreach (Transform item in transform)
            Destroy(item.gameObject);

        userBubbles.Clear();
    }

    public void ManageCommentIcon(List<Vote> votes)
    {
        foreach (Vote vote in votes)
        {
            UserBubble bubble = userBubbles.Find(x => x.id == vote.idUser);

            // A vote whose user has no bubble is skipped; otherwise the icon is shown exactly when
            // the comment differs from the empty string.
            if (bubble)
                bubble.iconComment.SetActive(vote.comment != "");
        }

    }
    public void ManageCommentIcon(int id)
    {
        // Only switches the icon on for a single user; this overload never hides it.
        UserBubble bubble = userBubbles.Find(x => x.id == id);

        if (bubble)
            bubble.iconComment.SetActive(true);
    }

    #endregion Launchers
}
