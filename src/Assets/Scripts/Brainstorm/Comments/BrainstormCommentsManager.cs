/*
 * Runs the comment panel of the selected brainstorm. It builds comment objects from server JSON
 * and sends create, update and delete requests through ApiManager. The callbacks of those requests
 * broadcast the server's answer over the websocket and then apply it locally. Incoming events go
 * through the Check*Received methods, which find the brainstorm in brainstormGrid by code and
 * change the UI only when that brainstorm is open. Methods pass work to each other through
 * actualComment and actualCommentProperties, so these must be set before CreateComment,
 * ModifyComment or DeleteComment runs. The reaction and delete paths find a comment's UI child by
 * its position in BrainstormInfo.commentsList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using tools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Read and written with JsonUtility and filled by hand from JObject, so the field names must match
/// the server's JSON keys.
/// </summary>
[Serializable]
public class BrainstormCommentProperties
{
    public string idMember;
    public string idComment;
    public string lastname;
    public string firstname;
    public string brainstormCode;
    public string comment;
    public string dateComment;
    /// <summary>
    /// Holds only the preview text of the parent comment, and only on the local answer path.
    /// </summary>
    public string commmentToAnswer;
    public string idParentComment;
    /// <summary>
    /// Starts as a fresh wrapper so that reaction code can read reactionList on a new instance.
    /// </summary>
    public ReactionWrapper reactionListWrapper = new();
    /// <summary>
    /// Set to true whenever an answer layout is built.
    /// </summary>
    public bool answerComment = false;
}

/// <summary>
/// A serializable list holder for comment properties.
/// </summary>
[Serializable]
public class BrainstormCommentsList
{
    public List<BrainstormCommentProperties> commentsList = new();
}

public class BrainstormCommentsManager : MonoBehaviour
{
    public WS_Client ws;
    public GameManager gameManager;
    public string actualBrainstormCode;
    /// <summary>
    /// Incremented for each comment built on the local path; its value becomes that comment's
    /// idComment.
    /// </summary>
    public int commentCounter;
    public GameObject brainstormGrid;
    public GameObject commentParent;
    /// <summary>
    /// Passed to each comment's HoverPassTrough.
    /// </summary>
    public ScrollRectEx scrollRect;

    public GameObject commentPrefab;
    public SetCommentMenu commentAction;

    public GameObject actualBrainstorm;
    public GameObject actualComment;
    /// <summary>
    /// The working slot. CommentsReceived and the Check*Received methods fill it before calling
    /// CreateComment, ModifyComment or DeleteComment, which read it.
    /// </summary>
    public BrainstormCommentProperties actualCommentProperties;

    public TMP_InputField commentsInputField;
    /// <summary>
    /// Makes CommentInteraction send an update instead of a create. It is reset after the update
    /// request.
    /// </summary>
    public bool modifyAComment;
    /// <summary>
    /// When true, the created comment carries baseCommentId as its parent. CreateComment resets it.
    /// </summary>
    public bool answerToComment;

    public string baseCommentForAnswer;
    public string baseCommentId;

    /// <summary>
    /// A sprite's position in this list is the reactionIndex, and the server's id_react is that
    /// position plus one.
    /// </summary>
    public List<Sprite> commentReactionSprites;

    private void Start()
    {
        gameManager = FindFirstObjectByType<GameManager>();
    }

    /// <summary>
    /// Switches the selection and clears the displayed comments. CommentsReceived then rebuilds
    /// them.
    /// </summary>
    public void ClickOnBrainstorm(string brainstormCode, GameObject brainstormObject)
    {
        actualBrainstormCode = brainstormCode;
        actualBrainstorm = brainstormObject;
        for (int i = commentParent.transform.childCount - 1; i >= 0; i--) // clear les commentaire
            Destroy(commentParent.transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// Rebuilds the panel from a JSON array of comments, in array order. For each comment, the
    /// server's one row per (id_react, id_mb) pair is grouped into one entry per reaction, with no
    /// repeated user.
    /// </summary>
    public void CommentsReceived(string brainstormComments)
    {
        var brainstormCommentJson = JArray.Parse(brainstormComments);
        var brainstormCommentList = brainstormCommentJson
            .Select(brainstorm => brainstorm.ToString())
            .ToList();
        ClearComments();
        foreach (var comments in brainstormCommentList)
        {
            var commentsParse = JObject.Parse(comments);
            var commentProperties = new BrainstormCommentProperties
            {
                idMember = commentsParse["idMember"]?.ToString(),
                idComment = commentsParse["idComment"]?.ToString(),
                lastname = commentsParse["lastname"]?.ToString(),
                firstname = commentsParse["firstname"]?.ToString(),
                comment = commentsParse["comment"]?.ToString(),
                dateComment = commentsParse["dateComment"]?.ToString(),
                idParentComment = commentsParse["idParentComment"]?.ToString(),
            };
            // An empty array is skipped, so such a comment keeps its default empty wrapper.
            if (commentsParse["reaction"]?.ToString() != "[]")
            {
                var reactionToAccept = JArray.Parse(commentsParse["reaction"].ToString());
                var reactionList = new List<ReactionProperties>();
                // Example: rows (1,"a"), (1,"b"), (3,"a") become index 0 with users [a,b] and
                // index 2 with [a]. Entries keep the order in which each reaction first appears.
                for (int i = 0; i < reactionToAccept.Count; i++)
                {
                    var reaction = JObject.Parse(reactionToAccept[i].ToString());
                    // The first row always creates an entry. Later rows are merged by index.
                    if (reactionList.Count > 0)
                    {
                        var IsInList = false;
                        foreach (var reactionProperties in reactionList)
                            if (reactionProperties.reactionIndex == (int)reaction["id_react"] - 1)
                            {
                                IsInList = true;
                                if (
                                    !reactionProperties.usersId.Contains(
                                        reaction["id_mb"]?.ToString()
                                    )
                                )
                                {
                                    reactionProperties.usersId.Add(reaction["id_mb"]?.ToString());
                                }
                                break;
                            }
                        if (!IsInList)
                        {
                            reactionList.Add(
                                new ReactionProperties
                                {
                                    reactionIndex = (int)reaction["id_react"] - 1,
                                    usersId = new List<string> { reaction["id_mb"]?.ToString() },
                                }
                            );
                        }
                    }
                    else
                    {
                        reactionList.Add(
                            new ReactionProperties
                            {
                                reactionIndex = (int)reaction["id_react"] - 1,
                                usersId = new List<string> { reaction["id_mb"]?.ToString() },
                            }
                        );
                    }
                }
                commentProperties.reactionListWrapper = new ReactionWrapper
                {
                    reactionList = reactionList,
                };
            }
            // CreateComment(true) reads the comment from this field, not from a parameter.
            actualCommentProperties = commentProperties;
            CreateComment(true);
        }
    }

    private void ClearComments()
    {
        for (int i = commentParent.transform.childCount - 1; i >= 0; i--)
            Destroy(commentParent.transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// Does nothing when the input is empty. An edit is applied locally first and then sent to
    /// update.php. A new comment is only requested here; it is drawn when CommentCreatedOnBDD gets
    /// the server's reply.
    /// </summary>
    public void CommentInteraction()
    {
        if (commentsInputField.text.Length > 0)
            if (modifyAComment)
            {
                // Writes the input text into actualComment, so actualComment must be the comment
                // chosen for editing.
                ModifyComment(false); //modifie le commentaire en question
                argument.Clear();
                argument.Add("comment", commentsInputField.text);
                argument.Add(
                    "idComment",
                    actualComment.GetComponent<BrainstormCommentObject>().properties.idComment
                );
                ApiManager.Instance.SendRequest(
                    "/v1/entity/brainstorms/comments/update.php",
                    CommentUpdatedOnBDD,
                    argument
                );
                modifyAComment = false;
                // Safe to clear here because the text was already copied into argument.
                ResetInputField();
            }
            else
            {
                argument.Clear();
                argument.Add(
                    "idBrainstorm",
                    actualBrainstorm
                        .GetComponent<BrainstormInfo>()
                        .properties.idBrainstorm.ToString()
                );
                argument.Add("comment", commentsInputField.text);
                // The parent id is added only for answers.
                if (answerToComment)
                {
                    argument.Add("idParentComment", baseCommentId);
                }
                ApiManager.Instance.SendRequest(
                    "/v1/entity/brainstorms/comments/create.php",
                    CommentCreatedOnBDD,
                    argument
                );
                ResetInputField();
            }
        else { }
    }

    /// <summary>
    /// receiveComment false builds the comment from the input field and local state, using
    /// commentCounter as a temporary id. true builds it from server data in actualCommentProperties
    /// and also draws its reactions. Both paths then add the properties to the brainstorm's
    /// commentsList.
    /// </summary>
    private void CreateComment(bool receiveComment)
    {
        actualComment = Instantiate(commentPrefab, commentParent.transform);
        // Must follow Instantiate, because it hooks events onto the new actualComment.
        SetEventTrigger();

        var commentObject = actualComment.GetComponent<BrainstormCommentObject>();
        var brainstormObject = actualBrainstorm.GetComponent<BrainstormInfo>();
        if (!receiveComment)
        {
            commentCounter++;
            // From here on, edits go straight into the new object's own properties instance.
            actualCommentProperties = commentObject.properties;
            // data infos for comment objet
            if (answerToComment)
            {
                commentObject.answerComment.SetActive(true);

                commentObject.classicComment.SetActive(false);
                commentObject.textToAnswer.text = baseCommentForAnswer;
                commentObject.answerCommentText.text = commentsInputField.text;
                actualCommentProperties.commmentToAnswer = baseCommentForAnswer;
                actualCommentProperties.answerComment = true;
                actualCommentProperties.idParentComment = baseCommentId;
                actualComment.GetComponent<TMPSizeFitter>().isAnswer = true;
                // Reset so that the next comment is a plain one.
                answerToComment = false;
            }
            else
            {
                commentObject.classicCommentText.text = commentsInputField.text;
            }

            actualComment.GetComponent<HoverPassTrough>().SetScrollRect(scrollRect);
            // data infos for comment properties
            actualCommentProperties.idMember = gameManager.idMember;
            actualCommentProperties.idComment = commentCounter.ToString();
            actualCommentProperties.brainstormCode = actualBrainstormCode;
            actualCommentProperties.comment = commentsInputField.text;

            ResetInputField();
        }
        else
        {
            // A non-empty parent id switches the comment to the answer layout.
            if (actualCommentProperties.idParentComment != "")
            {
                commentObject.answerComment.SetActive(true);

                commentObject.classicComment.SetActive(false);
                // Looks through comment objects that already exist, so a parent comes before its
                // answer in the received array. The result is null when no parent is found.
                commentObject.textToAnswer.text = SearchParentComment(
                    actualCommentProperties.idParentComment
                );
                commentObject.answerCommentText.text = actualCommentProperties.comment;
                commentObject.answerName.text =
                    actualCommentProperties.firstname + " " + actualCommentProperties.lastname;
                actualCommentProperties.answerComment = true;
                actualComment.GetComponent<TMPSizeFitter>().isAnswer = true;
                answerToComment = false;
            }
            else
            {
                commentObject.classicCommentText.text = actualCommentProperties.comment;
                commentObject.classicName.text =
                    actualCommentProperties.firstname + " " + actualCommentProperties.lastname;
            }
            actualComment.GetComponent<HoverPassTrough>().SetScrollRect(scrollRect);
            if (actualCommentProperties.reactionListWrapper.reactionList.Count > 0)
            {
                for (
                    int i = 0;
                    i < actualCommentProperties.reactionListWrapper.reactionList.Count;
                    i++
                )
                {
                    // Passes each entry's usersId list, which the new badge entry then shares.
                    commentObject
                        .GetComponentInChildren<BrainstormCommentReaction>()
                        .NewReaction(
                            commentReactionSprites[
                                actualCommentProperties
                                    .reactionListWrapper
                                    .reactionList[i]
                                    .reactionIndex
                            ],
                            actualCommentProperties.reactionListWrapper.reactionList[i].usersId,
                            true
                        );
                }
            }

            commentObject.properties = actualCommentProperties;
        }
        // Appends only when no entry with the same idComment exists. This way, rebuilding a
        // brainstorm's comments does not add the same comment twice.
        if (brainstormObject.commentsList.Count != 0)
        {
            if (
                brainstormObject.commentsList.All(comment =>
                    comment.idComment != actualCommentProperties.idComment
                )
            )
                brainstormObject.commentsList.Add(actualCommentProperties);
        }
        else
            brainstormObject.commentsList.Add(actualCommentProperties);
    }

    /// <summary>
    /// ApiManager callback carrying the server's JSON for the created comment. The JSON is
    /// broadcast to other clients and then drawn locally by the same path as a remote comment.
    /// </summary>
    private void CommentCreatedOnBDD(string commentProperties)
    {
        Debug.Log("properties : " + commentProperties);
        var commentCreated = new DataEmit
        {
            action = "new brainstorm comment",
            properties = commentProperties,
        };
        ws.SendData(JsonUtility.ToJson(commentCreated));
        var commentReceived = JsonUtility.FromJson<BrainstormCommentProperties>(commentProperties);
        CheckNewCommentReceived(commentReceived);
    }

    /// <summary>
    /// Broadcasts the server's version, then applies it to actualComment. That must still be the
    /// comment that CommentInteraction edited.
    /// </summary>
    private void CommentUpdatedOnBDD(string commentProperties)
    {
        var commentCreated = new DataEmit
        {
            action = "update brainstorm comment",
            properties = commentProperties,
        };
        ws.SendData(JsonUtility.ToJson(commentCreated));
        var commentReceived = JsonUtility.FromJson<BrainstormCommentProperties>(commentProperties);
        actualCommentProperties = commentReceived;
        ModifyComment(true);
    }

    /// <summary>
    /// commentsDestroyed is stored as a JSON string. CheckCommentToDelete parses it as an array of
    /// objects with a numeric idComment. The same text is also used to delete locally.
    /// </summary>
    private void CommentDestroyOnBdd(string commentsDestroyed)
    {
        var properties = new JObject();
        properties["brainstormCode"] = actualBrainstormCode;
        properties["comments"] = commentsDestroyed;
        var commentDestroyed = new DataEmit
        {
            action = "delete brainstorm comment",
            properties = properties.ToString(),
        };
        ws.SendData(JsonUtility.ToJson(commentDestroyed));
        CheckCommentToDelete(properties.ToString());
    }

    /// <summary>
    /// Builds the answer preview as "First Last" plus the first two words in quotes. Example:
    /// "hello there friend" gives ` "hello there ..."`. A one-word comment adds an empty string for
    /// the missing word, giving ` "hello  ..."`. It searches the whole scene, not only
    /// commentParent.
    /// </summary>
    private string SearchParentComment(string parentId)
    {
        var commentsList = FindObjectsByType<BrainstormCommentObject>(FindObjectsSortMode.None);
        foreach (var comment in commentsList)
            if (comment.properties.idComment == parentId)
            {
                var subComment = comment.properties.comment.Split(" ");
                var commentAfterSplit =
                    " \""
                    + subComment[0]
                    + " "
                    + subComment.ElementAtOrDefault(1)
                    + " ...\"";

                return comment.properties.firstname + " " + comment.properties.lastname + commentAfterSplit;
            }
        return null;
    }

    /// <summary>
    /// Writes the text into whichever text object is visible (classic or answer). It then copies
    /// that text back into actualCommentProperties. The server text is used when receiveComment is
    /// true, the input text when it is false.
    /// </summary>
    private void ModifyComment(bool receiveComment)
    {
        if (actualComment.GetComponent<BrainstormCommentObject>().classicComment.activeSelf)
        {
            actualComment.GetComponent<BrainstormCommentObject>().classicCommentText.text =
                receiveComment ? actualCommentProperties.comment : commentsInputField.text;
            actualCommentProperties.comment = actualComment
                .GetComponent<BrainstormCommentObject>()
                .classicCommentText
                .text;
        }
        else
        {
            actualComment.GetComponent<BrainstormCommentObject>().answerCommentText.text =
                receiveComment ? actualCommentProperties.comment : commentsInputField.text;
            actualCommentProperties.comment = actualComment
                .GetComponent<BrainstormCommentObject>()
                .answerCommentText
                .text;
        }
    }

    /// <summary>
    /// Deletes actualCommentProperties. The server's reply goes to CommentDestroyOnBdd.
    /// </summary>
    public void TryDeleteCommentOnBdd()
    {
        argument.Clear();
        argument["idBrainstorm"] = actualBrainstorm.GetComponent<BrainstormInfo>().properties.idBrainstorm.ToString();
        argument["idComment"] = actualCommentProperties.idComment;
        ApiManager.Instance.SendRequest(
            "/v1/entity/brainstorms/comments/delete.php",
            CommentDestroyOnBdd,
            argument
        );
    }

    /// <summary>
    /// false also sends a websocket delete. The entry is removed from commentsList by reference. If
    /// it is already gone, Remove simply returns false.
    /// </summary>
    public void DeleteComment(bool receiveComment)
    {
        if (!receiveComment)
            SendDeleteComment();
        actualBrainstorm.GetComponent<BrainstormInfo>().commentsList.Remove(actualCommentProperties);
        Destroy(actualComment);
    }

    /// <summary>
    /// The prefab's EventTrigger must already have a PointerEnter entry, because Find returns null
    /// without one. localComment fixes the target, so the listeners keep pointing at this comment
    /// after actualComment changes.
    /// </summary>
    private void SetEventTrigger()
    {
        var localComment = actualComment;
        var trigger = localComment.GetComponent<EventTrigger>();
        var gridHover = trigger.triggers.Find(e => e.eventID == EventTriggerType.PointerEnter);
        gridHover.callback.AddListener(data =>
            commentAction.ShowCommentMenu(
                localComment.GetComponent<BrainstormCommentObject>().menuAnchor
            )
        );
        gridHover.callback.AddListener(data =>
            commentAction.CheckCommentAccessibility(
                localComment.GetComponent<BrainstormCommentObject>()
            )
        );
    }

    /// <summary>
    /// Draws the comment only if its brainstorm is in the grid and currently open. Otherwise
    /// nothing is stored.
    /// </summary>
    public void CheckNewCommentReceived(BrainstormCommentProperties newComment)
    {
        for (int i = 0; i < brainstormGrid.transform.childCount; i++)
        {
            var brainstorm = brainstormGrid.transform.GetChild(i).gameObject;
            if (brainstorm.GetComponent<BrainstormInfo>().properties.code == newComment.brainstormCode)
            {
                if (actualBrainstormCode == newComment.brainstormCode)
                {
                    actualCommentProperties = newComment;
                    CreateComment(true);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Changes the UI only for the open brainstorm. First throws if no comment object has that id.
    /// The stored list entry is replaced whether the brainstorm is open or not.
    /// </summary>
    public void CheckUpdateCommentReceived(BrainstormCommentProperties updateComment)
    {
        for (int i = 0; i < brainstormGrid.transform.childCount; i++)
        {
            var brainstorm = brainstormGrid.transform.GetChild(i).gameObject;
            if (brainstorm.GetComponent<BrainstormInfo>().properties.code == updateComment.brainstormCode)
            {
                if (actualBrainstormCode == updateComment.brainstormCode)
                {
                    actualComment = commentParent.GetComponentsInChildren<BrainstormCommentObject>().First(c => c.properties.idComment == updateComment.idComment).gameObject;
                    actualCommentProperties = updateComment;
                    ModifyComment(true);
                }

                for (
                    int j = 0;
                    j < brainstorm.GetComponent<BrainstormInfo>().commentsList.Count;
                    j++
                )
                {
                    if (
                        brainstorm.GetComponent<BrainstormInfo>().commentsList[j].idComment
                        == updateComment.idComment
                    )
                    {
                        brainstorm
                            .GetComponent<BrainstormInfo>()
                            .commentsList[j] = updateComment;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks only through the open brainstorm's list. Its position in that list selects the
    /// matching child under commentParent. Example: 2 stored reactions against 3 received gives
    /// state 1 (add).
    /// </summary>
    public void CheckNewReactionReceived(
        BrainstormCommentProperties newCommentReaction,
        ReactionWrapper reactionWrapper
    )
    {
        for (int i = 0; i < brainstormGrid.transform.childCount; i++)
        {
            var brainstorm = brainstormGrid.transform.GetChild(i).gameObject;
            if (brainstorm.GetComponent<BrainstormInfo>().properties.code == newCommentReaction.brainstormCode)
            {
                if (actualBrainstormCode == newCommentReaction.brainstormCode)
                {
                    foreach (
                        var comment in actualBrainstorm
                            .GetComponent<BrainstormInfo>()
                            .commentsList
                    )
                    {
                        if (comment.idComment == newCommentReaction.idComment)
                        {
                            var commentReaction = commentParent
                                .transform.GetChild(
                                    actualBrainstorm
                                        .GetComponent<BrainstormInfo>()
                                        .commentsList.IndexOf(comment)
                                )
                                .GetComponentInChildren<BrainstormCommentReaction>();
                            if (
                                comment.reactionListWrapper.reactionList.Count
                                > reactionWrapper.reactionList.Count
                            )
                                commentReaction.NewServerReaction(-1, reactionWrapper);
                            else if (
                                comment.reactionListWrapper.reactionList.Count
                                < reactionWrapper.reactionList.Count
                            )
                                commentReaction.NewServerReaction(1, reactionWrapper);
                            else
                                commentReaction.NewServerReaction(0, reactionWrapper);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expects {brainstormCode, comments:[{idComment},...]}. For each id it removes the list entry
    /// at k and selects child k + i. Here i counts the comments already deleted in this call, whose
    /// children are still in the hierarchy because Destroy is deferred. Example: list [A,B,C],
    /// deleting A then C. A is child 0, the list becomes [B,C], and C is found at k=1, giving child
    /// 1+1=2.
    /// </summary>
    public void CheckCommentToDelete(string properties)
    {
        var jsonSplit = JObject.Parse(properties);
        var commentToDelete = jsonSplit["comments"]?.ToString();
        var comments = JArray.Parse(commentToDelete);
        int i = 0;

        foreach (var comment in comments)
        {
            var commentJson = (JObject)comment;
            // The cast requires idComment to be numeric in the JSON.
            var id = (int)commentJson["idComment"];
            for (int j = 0; j < brainstormGrid.transform.childCount; j++)
            {
                var brainstorm = brainstormGrid.transform.GetChild(j).gameObject;
                var brainstormInfo = brainstorm.GetComponent<BrainstormInfo>();
                if (brainstormInfo.properties.code == jsonSplit["brainstormCode"]?.ToString())
                {
                    for (int k = 0; k < brainstormInfo.commentsList.Count; k++)
                    {
                        if (brainstormInfo.commentsList[k].idComment == id.ToString())
                        {
                            actualComment = commentParent
                                .transform.GetChild(k + i)
                                .gameObject;

                            actualCommentProperties = brainstormInfo.commentsList[k];
                            brainstormInfo.commentsList.Remove(brainstormInfo.commentsList[k]);
                            break;
                        }
                    }
                    // The UI is destroyed and i advanced only for the open brainstorm.
                    if (actualBrainstormCode == jsonSplit["brainstormCode"]?.ToString())
                    {
                        DeleteComment(true);
                        i++;
                    }

                    // Stops at the first brainstorm whose code matches.
                    break;
                }
            }
        }
    }

    private void ResetInputField()
    {
        commentsInputField.text = string.Empty;
    }

    /// <summary>
    /// Sends the whole of actualCommentProperties as JSON under the given action.
    /// </summary>
    private void SendComment(string action)
    {
        var commentJson = JsonUtility.ToJson(actualCommentProperties);
        var commentInfo = new DataEmit { action = action, properties = commentJson };
        ws.SendData(JsonUtility.ToJson(commentInfo));
    }

    /// <summary>
    /// Only the id and the brainstorm code are sent for a delete.
    /// </summary>
    private void SendDeleteComment()
    {
        var properties = new JObject
        {
            ["id"] = actualCommentProperties.idComment,
            ["brainstormCode"] = actualCommentProperties.brainstormCode,
        };
        var commentInfo = new DataEmit
        {
            action = "delete brainstorm comment",
            properties = properties.ToString(),
        };
        ws.SendData(JsonUtility.ToJson(commentInfo));
    }

    /// <summary>
    /// Shared request arguments. Each request clears this dictionary before filling it.
    /// </summary>
    private SerializableDictionary<string, string> argument = new SerializableDictionary<
        string,
        string
    >();
}
