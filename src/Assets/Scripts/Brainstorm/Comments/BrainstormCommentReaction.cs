/*
 * Keeps a comment's reaction badges, which are the children of this transform, in step with the
 * comment's reaction list. Each badge's sibling index matches the position of its entry in
 * commentObject.properties.reactionListWrapper.reactionList. A local click goes through
 * NewReaction with receiveReaction false, which toggles the user's reaction, edits the list and
 * the badge counts, then calls SendReaction to push the full list over the websocket. Server
 * changes arrive through NewServerReaction, which applies one add, removal or count change found
 * by comparing the received list with the stored one.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BrainstormCommentReaction : MonoBehaviour
{
    /// <summary>
    /// Instantiated once per reaction. It needs a Button, a CommentReactionUIObject and a
    /// TextMeshProUGUI in its children, because NewReaction reads all three.
    /// </summary>
    public GameObject reactionPrefab;

    /// <summary>
    /// Owner of the reaction list this component edits. Every index used below refers both to that
    /// list and to this transform's children.
    /// </summary>
    [SerializeField]
    private BrainstormCommentObject commentObject;

    private BrainstormCommentsManager brainstormCommentsManager;

    /// <summary>
    /// Resolved in Start, and again lazily in SendReaction if it is still null.
    /// </summary>
    public WS_Client client;

    private void Start()
    {
        client = FindFirstObjectByType<WS_Client>();
        brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
    }

    /// <summary>
    /// The caller picks the state by comparing list lengths: -1 when the stored list is longer, 1
    /// when it is shorter, 0 when they are equal. Any other value is only logged.
    /// </summary>
    public void NewServerReaction(int modificationState, ReactionWrapper reactionReceived)
    {
        switch (modificationState)
        {
            case -1:
                RemoveReaction(reactionReceived);
                break;
            case 0:
                UpdateReaction(reactionReceived);
                break;
            case 1:
                AddReaction(reactionReceived);
                break;
            default:
                Debug.LogWarning("Invalid modification state : " + modificationState);
                UserLogManager.Instance.AddLog(
                    "Invalid modification state : " + modificationState,
                    nameof(NewServerReaction)
                );
                break;
        }
    }

    /// <summary>
    /// Appends the first received reaction whose reactionIndex is not yet stored, then stops, so
    /// each call adds at most one. Example: stored indices [2,5] and received [2,5,7] add 7.
    /// </summary>
    private void AddReaction(ReactionWrapper reactionReceived)
    {
        bool isInList;
        for (int i = 0; i < reactionReceived.reactionList.Count; i++)
        {
            isInList = false;
            for (
                int j = 0;
                j < commentObject.properties.reactionListWrapper.reactionList.Count;
                j++
            )
                if (
                    reactionReceived.reactionList[i].reactionIndex
                    == commentObject.properties.reactionListWrapper.reactionList[j].reactionIndex
                )
                {
                    isInList = true;
                    break;
                }
            if (!isInList)
            {
                // The received entry object itself is appended. It goes at the end, so it lines up
                // with the badge that NewReaction appends as the last child.
                commentObject.properties.reactionListWrapper.reactionList.Add(
                    reactionReceived.reactionList[i]
                );
                // The sprite is looked up by reactionIndex in the manager's sprite list.
                // receiveReaction true only builds the badge, so the list is not appended to a
                // second time.
                NewReaction(
                    brainstormCommentsManager.commentReactionSprites[reactionReceived.reactionList[i].reactionIndex],
                    reactionReceived.reactionList[i].usersId,
                    true
                );
                break;
            }
        }
    }

    /// <summary>
    /// Removes the first stored reaction whose index is missing from the received list, then stops.
    /// Example: stored [2,5,7] and received [2,7] remove position 1 and destroy child 1.
    /// </summary>
    private void RemoveReaction(ReactionWrapper reactionReceived)
    {
        bool isInList;
        for (int i = 0; i < commentObject.properties.reactionListWrapper.reactionList.Count; i++)
        {
            isInList = false;
            for (int j = 0; j < reactionReceived.reactionList.Count; j++)
                if (
                    commentObject.properties.reactionListWrapper.reactionList[i].reactionIndex
                    == reactionReceived.reactionList[j].reactionIndex
                )
                {
                    isInList = true;
                    break;
                }
            if (!isInList)
            {
                commentObject.properties.reactionListWrapper.reactionList.Remove(
                    commentObject.properties.reactionListWrapper.reactionList[i]
                );
                // Unity defers Destroy to the end of the frame, so the child stays in the
                // hierarchy until then, even though its list entry is already gone.
                Destroy(transform.GetChild(i).gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Compares user counts position by position and replaces the first entry whose count differs.
    /// This relies on both lists holding the same reactions in the same order. It also relies on
    /// the received list being at least as long, which the equal-length check before state 0
    /// provides.
    /// </summary>
    private void UpdateReaction(ReactionWrapper reactionReceived)
    {
        for (int i = 0; i < commentObject.properties.reactionListWrapper.reactionList.Count; i++)
            if (
                commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count
                != reactionReceived.reactionList[i].usersId.Count
            )
            {
                transform
                    .GetChild(i)
                    .GetComponentInChildren<TextMeshProUGUI>()!
                    .text = reactionReceived.reactionList[i].usersId.Count.ToString();
                commentObject.properties.reactionListWrapper.reactionList[i] = reactionReceived.reactionList[i];
                break;
            }
    }

    /// <summary>
    /// With receiveReaction false, toggles the reaction of userId[0] on the sprite's reaction: it
    /// removes the user, drops the entry, adds the user or creates a new entry, then broadcasts.
    /// With true, it only builds a badge for data that already exists, without changing the list or
    /// sending.
    /// </summary>
    public void NewReaction(Sprite reactionSprite, List<string> userId, bool receiveReaction)
    {
        if (!receiveReaction)
        {
            // A reaction is matched by comparing its stored index with the sprite's position in
            // the manager's sprite list.
            if (commentObject.properties.reactionListWrapper.reactionList.Count > 0)
                for (
                    int i = 0;
                    i < commentObject.properties.reactionListWrapper.reactionList.Count;
                    i++
                )
                    if (
                        commentObject.properties.reactionListWrapper.reactionList[i].reactionIndex
                        == brainstormCommentsManager.commentReactionSprites.IndexOf(reactionSprite)
                    )
                    {
                        foreach (
                            var user in commentObject
                                .properties
                                .reactionListWrapper
                                .reactionList[i]
                                .usersId
                        )
                            if (user == userId[0])
                            {
                                // Other users still hold the reaction. The badge shows the count
                                // minus one (3 becomes "2") and the user is removed. Returning
                                // straight after Remove keeps the foreach from running on the
                                // modified list.
                                if (
                                    commentObject
                                        .properties
                                        .reactionListWrapper
                                        .reactionList[i]
                                        .usersId
                                        .Count > 1
                                )
                                {
                                    transform
                                        .GetChild(i)
                                        .GetComponentInChildren<TextMeshProUGUI>()!
                                        .text =
                                        (
                                            commentObject
                                                .properties
                                                .reactionListWrapper
                                                .reactionList[i]
                                                .usersId
                                                .Count - 1
                                        ).ToString();
                                    commentObject.properties.reactionListWrapper.reactionList[i].usersId.Remove(
                                        user
                                    );
                                    SendReaction();
                                    return;
                                }
                                // The user was the only one, so the entry and its badge are
                                // removed together to keep the indices aligned.
                                commentObject.properties.reactionListWrapper.reactionList.Remove(
                                    commentObject.properties.reactionListWrapper.reactionList[i]
                                );
                                Destroy(transform.GetChild(i).gameObject);
                                SendReaction();
                                return;
                            }
                        // Reached only when the user was not found: adds them to the existing
                        // reaction and refreshes the count.
                        commentObject
                            .properties
                            .reactionListWrapper
                            .reactionList[i]
                            .usersId.Add(userId[0]);
                        transform
                            .GetChild(i)
                            .GetComponentInChildren<TextMeshProUGUI>()!
                            .text = commentObject
                            .properties
                            .reactionListWrapper
                            .reactionList[i]
                            .usersId.Count.ToString();
                        SendReaction();
                        return;
                    }
            // No entry exists for this sprite. A new badge is appended as the last child and its
            // entry is appended at the end of the list, so their positions match.
            GameObject instance = Instantiate(reactionPrefab, transform);
            instance.GetComponentInChildren<TextMeshProUGUI>()!.text = " 1";
            var newReaction = new ReactionProperties();
            newReaction.usersId.Add(userId[0]);
            newReaction.reactionIndex = brainstormCommentsManager.commentReactionSprites.IndexOf(
                reactionSprite
            );
            commentObject.properties.reactionListWrapper.reactionList.Add(newReaction);
            // A click on the badge goes back to the comment menu, which receives the badge's image
            // object.
            instance
                .GetComponent<Button>()
                .onClick.AddListener(() =>
                    brainstormCommentsManager.commentAction.CommentMenuReactionInteraction(
                        instance.GetComponent<CommentReactionUIObject>().reactionImage.gameObject
                    )
                );
            instance.GetComponent<CommentReactionUIObject>().reactionProperties = newReaction;
            instance.GetComponent<CommentReactionUIObject>().reactionImage.sprite = reactionSprite;
            SendReaction();
        }
        else
        {
            // Receive path. The count comes from the full user list, and nothing is sent back to
            // the server.
            GameObject instance = Instantiate(reactionPrefab, transform);
            instance.GetComponentInChildren<TextMeshProUGUI>()!.text = userId.Count.ToString();
            instance
                .GetComponent<Button>()
                .onClick.AddListener(() =>
                    brainstormCommentsManager.commentAction.CommentMenuReactionInteraction(
                        instance.GetComponent<CommentReactionUIObject>().reactionImage.gameObject
                    )
                );
            var newReaction = new ReactionProperties();
            // Lists are reference types, so this entry shares the caller's usersId list rather
            // than copying it.
            newReaction.usersId = userId;
            // A lazy lookup is needed because CreateComment calls this method right after
            // instantiating the comment, before Unity has run Start.
            if (!brainstormCommentsManager)
            {
                brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
            }
            newReaction.reactionIndex = brainstormCommentsManager.commentReactionSprites.IndexOf(
                reactionSprite
            );
            instance.GetComponent<CommentReactionUIObject>().reactionProperties = newReaction;
            instance.GetComponent<CommentReactionUIObject>().reactionImage.sprite = reactionSprite;
        }
    }

    /// <summary>
    /// Sends the full reaction state, not a change. Each (reaction, user) pair becomes one object
    /// whose id_react is reactionIndex + 1, the inverse of the "- 1" in CommentsReceived. Example:
    /// index 0 with users "a" and "b" gives two objects with id_react 1. An empty list sends an
    /// empty array.
    /// </summary>
    public void SendReaction()
    {
        var data = new JObject();
        data["idComment"] = commentObject.properties.idComment;
        data["brainstormCode"] = brainstormCommentsManager.actualBrainstormCode;
        var reactionWrapper = new ReactionWrapper
        {
            reactionList = commentObject.properties.reactionListWrapper.reactionList,
        };
        var reactionArray = new JArray();
        foreach (var reactionProperties in reactionWrapper.reactionList)
        foreach (var user in reactionProperties.usersId)
        {
            var reaction = new JObject();
            reaction["id_react"] = reactionProperties.reactionIndex + 1;
            reaction["id_mb"] = user;
            reactionArray.Add(reaction);
        }
        data["reaction"] = reactionArray;
        var commentSent = new DataEmit
        {
            action = "new comment reaction",
            properties = data.ToString(),
        };
        if (client == null)
        {
            // The object that is found must be a WS_ViewBrainstorm, or the cast throws.
            client = (WS_ViewBrainstorm)FindFirstObjectByType<WS_Client>();
        }
        client.SendData(JsonUtility.ToJson(commentSent));
        argument.Clear();
    }

    public SerializableDictionary<string, string> argument = new SerializableDictionary<
        string,
        string
    >();
}
