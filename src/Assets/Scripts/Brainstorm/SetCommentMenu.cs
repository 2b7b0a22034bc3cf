/*
 * Drives the pop-up menu for a single brainstorm comment and shares its state through
 * BrainstormCommentsManager. CheckCommentAccessibility records the chosen comment as actualComment
 * and actualCommentProperties. For the local member's own comments it shows modify and delete, and
 * for anyone else's it shows answer; ShowCommentMenu then moves the menu onto the comment. The
 * interaction handlers read those recorded fields. A reaction is sent to the API and applied when
 * ReactionUpdatedOnBDD gets the reply, while modify and answer put the manager into a mode whose
 * flags block further selection and showing until they are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Video;

public class SetCommentMenu : MonoBehaviour
{
    private SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();
    public GameObject reactPanel;
    public BrainstormCommentReaction commentReaction;
    public BrainstormCommentsManager commentManager;

    [Header("Comment Menu")] 
    public GameObject modifyBtn;
    public GameObject answerBtn;
    
    [Header("More Option Panel")] 
    public GameObject modifyOption;
    public GameObject answerOption;
    public GameObject copyOption;
    public GameObject deleteOption;

    private void Start()
    {
        EventTrigger eventTrigger = copyOption.GetComponent<EventTrigger>();
        // Any Inspector value of commentManager is replaced here by the first manager found in the
        // scene.
        commentManager = FindFirstObjectByType<BrainstormCommentsManager>();
        
        EventTrigger.Entry entry = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerClick
        };
        eventTrigger.triggers.Add(entry);
        // The menu starts hidden; ShowCommentMenu is what activates it.
        gameObject.SetActive(false);
    }

    public void ShowCommentMenu(Transform parent)
    {
        // While a comment is being edited or answered the menu stays closed, and
        // CheckCommentAccessibility applies the same guard, so the recorded comment stays fixed
        // during that operation.
        if (commentManager.modifyAComment == true || commentManager.answerToComment == true)
            return;
        
        gameObject.transform.position = parent.position;
        gameObject.SetActive(true);
    }
    public void HideCommentMenu()
    {
    }
    
    public void ChangeReactionPanelState()
    {
        reactPanel.SetActive(!reactPanel.activeSelf);
    }

    public void CommentMenuReactionInteraction(GameObject obj)
    {
        argument.Clear();
        // The reaction id is the clicked sprite's 1-based position in commentReactionSprites: the
        // third sprite sends "3". A sprite missing from the list gives IndexOf -1 and sends "0".
        argument.Add("idReact", (commentManager.commentReactionSprites.IndexOf(obj.GetComponent<Image>().sprite)+1).ToString());
        argument.Add("idComment", commentManager.actualCommentProperties.idComment);
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/reaction/update.php", ReactionUpdatedOnBDD, argument);
    }

    public void ReactionUpdatedOnBDD(string reactionProperties)
    {
        JObject jsonObject = JObject.Parse(reactionProperties);
        // The payload under "data" is parsed again from its string form to reach idReact.
        JObject data = JObject.Parse(jsonObject["data"].ToString());
        
        // Converts back to the 0-based list index, so an idReact of 3 selects
        // commentReactionSprites[2].
        int idReactIndex = (int)data["idReact"] - 1;
        
        List<string> userWhoReacted = new List<string>();

        commentReaction = commentManager.actualComment.GetComponent<BrainstormCommentObject>().commentReaction;
        // Only the local member's id goes into the list of reactors passed to NewReaction.
        userWhoReacted.Add(commentReaction.client.gameManager.idMember);
        commentReaction.NewReaction(commentManager.commentReactionSprites[idReactIndex], userWhoReacted, false);
    }

    public void CommentMenuModificationInteraction()
    {
        // Pre-fills the input with the comment's current text, focuses it, sets the modify flag
        // and hides the menu.
        commentManager.commentsInputField.text = commentManager.actualComment.GetComponent<BrainstormCommentObject>().properties.comment;
        commentManager.commentsInputField.ActivateInputField();
        commentManager.modifyAComment = true;

        gameObject.SetActive(false);
    }

    public void CommentMenuAnswerInteraction()
    {
        string[] actualCommentSubString = commentManager.actualCommentProperties.comment.Split(" ");
        // The quoted preview holds the first two words, so "nice idea here" gives "nice idea ...".
        // A one-word comment has no second element, ElementAtOrDefault yields null, and the
        // preview ends up with two spaces before the dots.
        string partialContent = " \"" + actualCommentSubString[0] + " " + actualCommentSubString.ElementAtOrDefault(1) + " ...\"";

        // The author name comes from answerName when the selected comment is itself an answer,
        // otherwise from classicName.
        if (commentManager.actualCommentProperties.answerComment)
        {
            commentManager.baseCommentForAnswer = commentManager.actualComment.GetComponent<BrainstormCommentObject>().answerName.text + partialContent;
        }
        else
        {
            commentManager.baseCommentForAnswer = commentManager.actualComment.GetComponent<BrainstormCommentObject>().classicName.text + partialContent;
        }
        commentManager.commentsInputField.ActivateInputField();
        commentManager.answerToComment = true;
        // baseCommentId keeps the id of the comment being answered, alongside the preview text
        // stored in baseCommentForAnswer.
        commentManager.baseCommentId = commentManager.actualCommentProperties.idComment;
    }

    public void CheckCommentAccessibility(BrainstormCommentObject actualComment)
    {
        if (commentManager.modifyAComment || commentManager.answerToComment)
            return;
        
        commentManager.actualComment = actualComment.gameObject;
        commentManager.actualCommentProperties = actualComment.properties;
        
        // Ownership is decided by comparing the local member id with the comment's idMember. Both
        // buttons and the matching options in the more-options panel switch together.
        if (commentManager.gameManager.idMember == actualComment.properties.idMember)
        {
            modifyBtn.SetActive(true);
            answerBtn.SetActive(false);
            
            modifyOption.SetActive(true);
            answerOption.SetActive(false);
            deleteOption.SetActive(true);
        }
        else
        {
            modifyBtn.SetActive(false);
            answerBtn.SetActive(true);
            
            modifyOption.SetActive(false);
            answerOption.SetActive(true);
            deleteOption.SetActive(false);
        }
    }
}
