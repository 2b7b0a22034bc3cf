/*
 * Drives the comment UI of a vote panel: the local participant's comment editor, a reader for
 * another user's comment, and a queue of comment requests. The editor and the voting button group
 * swap animation states, and neither acts while the other group's animation is still playing.
 * Ask-comment requests are shown one at a time. Each validation sends the current request over the
 * web socket client, then shows the oldest waiting request or hides the panel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class CommentManager : MonoBehaviour
{
    #region Variables
    [Header("Buttons")]
    public ButtonsVoteManager buttonManager;

    [Header("Comment")]
    public TMP_InputField commentInputField;
    public GameObject userComment;

    [Header("Manager")]
    public VotePanel votePanel;

    public List<AskingComment> waitListAskComment = new List<AskingComment>();


    #endregion Variables


    public void ToggleGameObject(bool state)
    {
        commentInputField.gameObject.SetActive(state);
    }

    public void ToggleUserComment(bool state)
    {
        userComment.SetActive(state);
    }

    public void ShowCommentInput()
    {
        // Ignored while the voting buttons are animating, so the two button groups never swap
        // mid-animation.
        if (buttonManager.animationControllerVoting.IsPlaying()) return;

        ToggleGameObject(true);

        buttonManager.animationControllerSendComment.SetAnimationState(true);
        buttonManager.animationControllerVoting.SetAnimationState(false);

        // Text left from an earlier edit keeps the validate button usable when the editor reopens.
        buttonManager.SetInteractValidateCommentBtn(commentInputField.text.Length > 0);
    }

    public void HideCommentInput()
    {
        if (buttonManager.animationControllerSendComment.IsPlaying()) return;

        ToggleGameObject(false);

        buttonManager.animationControllerSendComment.SetAnimationState(false);
        buttonManager.animationControllerVoting.SetAnimationState(true);
    }

    public void ValidateComment()
    {
        if (buttonManager.animationControllerSendComment.IsPlaying()) return;

        // The comment is only written onto the local vote object; nothing is sent here.
        votePanel.myVote.comment = commentInputField.text;

        HideCommentInput();
    }

    public void ResetComment()
    {
        commentInputField.text = "";
    }

    public void OnCommentInputFieldChange()
    {
        buttonManager.validateCommentBtn.interactable = commentInputField.text.Length > 0;
    }

    public void ShowUserComment()
    {
        if (buttonManager.animationControllerShowComment.IsPlaying()) return;

        // Needs a highlighted user bubble and a vote from that user; the show-comment button is
        // enabled by UserBubble only after it highlights itself.
        int id = votePanel.userBubbleManager.FindLastHighlight().id;

        ToggleUserComment(true);

        userComment.GetComponentInChildren<TextMeshProUGUI>().text = votePanel.voteManager.voteManagerData.votes.Find(x => x.idUser == id).comment;
    }

    #region Ask comment
    [Header("Ask Comment")]
    public GameObject askCommentPanel;
    public TextMeshProUGUI askCommentSubjectTxt;
    public TMP_InputField askCommentInputField;
    AskingComment currentAskingComment;
    
    /// <summary>
    /// Queues the request unless one for the same subject and remake phase is already showing or
    /// waiting; when the panel is hidden, the request is shown at once.
    /// </summary>
    public void AskComment(AskingComment newAskingComment)
    {
        if (askCommentPanel.activeSelf)
        {
            if (currentAskingComment.idSubject == newAskingComment.idSubject
                && currentAskingComment.remakePhase == newAskingComment.remakePhase) return;
            
            foreach (AskingComment ask in waitListAskComment)
            {
                if (ask.idSubject == newAskingComment.idSubject
                && ask.remakePhase == newAskingComment.remakePhase) return;
            }

            waitListAskComment.Add(newAskingComment);
        }

        else
            ShowAskComment(newAskingComment);
    }

    public void ShowAskComment(AskingComment newAskingComment)
    {
        currentAskingComment = newAskingComment;
        // The subject is found by id in the vote data's subject list.
        Subject subject = votePanel.voteManager.voteManagerData.subjects.Find(x => x.id == currentAskingComment.idSubject);

        askCommentPanel.SetActive(true);
        askCommentInputField.text = "";
        askCommentSubjectTxt.text = "Commentaire sur : " + subject.name;
    }

    public void ValidateAskComment()
    {
        currentAskingComment.comment = askCommentInputField.text;
        // Sends the request, now carrying the typed comment, as JSON under the sendComment action.
        votePanel.voteManager.wsClient.CreateRequest("sendComment", JsonUtility.ToJson(currentAskingComment));

        if(waitListAskComment.Count > 0)
        {
            // The head of the queue becomes current before it is removed, so requests are answered
            // first in, first out.
            ShowAskComment(waitListAskComment[0]);
            waitListAskComment.RemoveAt(0);
        }
        else
            askCommentPanel.SetActive(false);
    }
    #endregion

}
