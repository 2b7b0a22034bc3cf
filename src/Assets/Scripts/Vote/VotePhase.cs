/*
 * Runs the client side of a shared vote, driven by room snapshots and by the user's buttons.
 * ManageRoomVoteData is the entry point for each snapshot. On "waitingRoom" it stores the setup
 * and shows the join notice. On any other state it rebuilds data and panels, but only for a listed
 * participant, then opens the voting, result or end screen. Local actions such as join, leave,
 * cancel and state change only send wsClient requests. voteTime records the local stage and
 * decides where incoming comments go. The subject index and remake count live in
 * voteManagerData.phase, which the phase methods read and advance.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;

public class VotePhase : MonoBehaviour
{
    [Header("UI")]
    public GameObject modelSelectionObj;
    public GameObject waitRoomObj;
    public GameObject votePanelObj;
    public GameObject notifJoinObj;

    [Header("Manager")]
    public VoteManager voteManager;

    [Header("Server")]

    [Header("User")]

    [Header("Buttons")]
    public ButtonsVoteManager buttonManager;
    public Button openVoteToolBtn;

    [Header("Vote Time")]
    public VoteTime voteTime = VoteTime.CLOSE;

    void Start()
    {
        // The GameManager found here is what later methods read for idMember, userName and
        // userRole, so Start must run before any of them.
        voteManager.gameManager = FindObjectOfType<GameManager>();
        SetInteractOpenVoteToolBtn(voteManager.gameManager.userRole.vote);
    }

    //Methods
    #region Vote
    public void ManageRoomVoteData<T>(RoomVoteData<T> data) where T : Vote
    {
        // There is no membership check on this branch. Any client that receives a waitingRoom
        // snapshot stores the setup and sees the join notice, and joining then goes through
        // JoinVote.
        if (data.stateVote == "waitingRoom")
        {
            voteManager.voteManagerData.SetTypeVote(data.voteType);
            voteManager.voteManagerData.SetModelVote(data.modelType);
            voteManager.voteManagerData.SetSubject(data.subjects);
            voteManager.votePanel.timerDuration = data.timerMax;

            voteManager.voteManagerData.idVoteViewer = data.idVoteViewer;

            ShowNotifJoinVote();
        }
        else
        {
            // idMember is a string parsed on each call, and int.Parse throws FormatException if it
            // is not numeric. A client missing from participants skips the whole rebuild and gets
            // only the tool-mode update below.
            if (data.participants.Find(x => x.id == int.Parse(voteManager.gameManager.idMember)) != null)
            {
                voteManager.voteManagerData.SetTypeVote(data.voteType);
                voteManager.voteManagerData.SetModelVote(data.modelType);
                voteManager.voteManagerData.SetSubject(data.subjects);
                voteManager.votePanel.timerDuration = data.timerAct; // the running round goes on from the server's time, the next ones from timerMax (below)
                voteManager.voteManagerData.idVoteViewer = data.idVoteViewer;

                voteManager.waitingRoom.SetParticipants(data.participants);
                // Phase has to be set before the switch, because StartVotePhase and
                // StartResultVotePhase index subjects by phase.votePhase.
                voteManager.voteManagerData.SetPhase(data.phase.votePhase, data.phase.remakeVotePhase);

                voteManager.votePanel.InitializeVote(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.participants);

                voteManager.animationControllerBackground.SetAnimationState(true, voteManager.SetStatePlayerMovement);
                voteManager.modelPicker.animationController.SetAnimationState(true);
                voteManager.votePanel.animationController.SetAnimationState(true);

                // "remake" and "next" reuse StartVotePhase because the snapshot already carries
                // the right phase. A state not listed here, such as "close", changes no screen.
                switch (data.stateVote)
                {
                    case "voting":
                        StartVotePhase();
                        break;
                    case "result":
                        // Votes must be stored first because StartResultVotePhase passes
                        // voteManagerData.votes to ShowResults.
                        voteManager.voteManagerData.SetVotes<T>(data.votes);
                        StartResultVotePhase();
                        break;
                    case "remake":
                        StartVotePhase();
                        break;
                    case "next":
                        StartVotePhase();
                        break;
                    case "end":

                        voteManager.voteManagerData.SetResults<T>(data.results);
                        EndPhase();
                        break;
                }
                voteManager.votePanel.timerDuration = data.timerMax;
            }
        }

        // Runs for members and non-members alike. "close" sets the tool button back to Start with
        // an empty title, and every other state shows Cancel with the vote's title.
        if (data.stateVote == "close")
        {
            voteManager.voteTool.ChangeMode(VoteTool.Mode.Start, "");
        }
        else
        {
            voteManager.voteTool.ChangeMode(VoteTool.Mode.Cancel, data.title);

        }
    }

    public void SetInteractOpenVoteToolBtn(bool state)
    {
        openVoteToolBtn.interactable = state;
    }
    public void ShowModelPicker()
    {
        voteManager.animationControllerBackground.SetAnimationState(true, voteManager.SetStatePlayerMovement);
    }

    /// <summary>
    /// Only sends the request and changes no local UI.
    /// </summary>
    public void CancelVote()
    {
        voteManager.wsClient.CreateRequest("cancelVote", "");
    }

    public void UnshowAllPanel()
    {
        voteManager.animationControllerBackground.SetAnimationState(false, voteManager.SetStatePlayerMovement);
    }

    /// <summary>
    /// Sends the member id and name as JSON, for example {"id":12,"name":"..."}. LeaveVote sends
    /// the same shape to removeVoteParticipant.
    /// </summary>
    public void JoinVote()
    {
        VoteParticipant voteParticipant = new VoteParticipant
        {
            id = int.Parse(voteManager.gameManager.idMember),
            name = voteManager.gameManager.userName
        };

        voteManager.wsClient.CreateRequest("addVoteParticipant", JsonUtility.ToJson(voteParticipant));
    }

    public void LeaveVote()
    {
        VoteParticipant voteParticipant = new VoteParticipant
        {
            id = int.Parse(voteManager.gameManager.idMember),
            name = voteManager.gameManager.userName
        };

        voteManager.wsClient.CreateRequest("removeVoteParticipant", JsonUtility.ToJson(voteParticipant));
    }

    /// <summary>
    /// Resets the stage to CLOSE, hides the background panel and removes the join notice.
    /// </summary>
    public void CloseWaitingVoteRoom()
    {
        voteTime = VoteTime.CLOSE;
        voteManager.animationControllerBackground.SetAnimationState(false, voteManager.SetStatePlayerMovement);
        notifJoinObj.SetActive(false);
    }

    public void ShowWaitingRoom()
    {
        Debug.Log("Show waiting room");
        // A role with the vote flag set gets the organiser buttons; anyone else gets the user
        // buttons.
        if (!voteManager.gameManager.userRole.vote) voteManager.waitingRoom.TurnOnButtonUser();
        else voteManager.waitingRoom.TurnOnButtonOrganisator();

        voteTime = VoteTime.WAIT_ROOM;

        voteManager.modelPicker.animationController.SetAnimationState(true);
        voteManager.waitingRoom.animationControllerShow.SetAnimationState(true);
    }

    public void ShowNotifJoinVote()
    {
        notifJoinObj.SetActive(true);
    }
    #endregion

    #region Vote Phase

    /// <summary>
    /// Does nothing while the result animation is playing, so a click during it sends no request.
    /// The payload holds only the state name, as {"stateVote":"..."}.
    /// </summary>
    public void ChangeVoteState(string voteState)
    {
        if (buttonManager.animationControllerResult.IsPlaying()) return;

        VoteState voteStateObj = new VoteState();
        voteStateObj.stateVote = voteState;

        voteManager.wsClient.CreateRequest("changeVoteState", JsonUtility.ToJson(voteStateObj));
    }

    public void StartVotePhase()
    {
        // subjects is indexed by phase.votePhase, which must already be in range from SetPhase.
        Debug.Log($"Start Vote Phase, subject: {voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase].name}");
        voteTime = VoteTime.VOTING;
        voteManager.waitingRoom.animationControllerHide.SetAnimationState(true);
        voteManager.votePanel.animationController.SetAnimationState(true);
        buttonManager.animationControllerVoting.SetAnimationState(true);
        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.ToggleDdSubject(false);
        voteManager.votePanel.HideUserScroll();
        voteManager.votePanel.SetStillVotingText(0);
        voteManager.votePanel.SetSubjectText(voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase].name);
        voteManager.votePanel.currentSubject = voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase];
        voteManager.votePanel.StartTimer();

        // The voting buttons were shown above. For the YN model this branch hides them again and
        // spawns a subject box instead; for other models they stay shown.
        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }
    }

    public void StartResultVotePhase()
    {
        // Stops the timer and swaps the voting buttons for the comment buttons. Both comment
        // buttons start non-interactable, and only a role with the vote flag gets the admin
        // button.
        voteTime = VoteTime.RESULT;
        voteManager.votePanel.StopTimer();
        buttonManager.animationControllerVoting.SetAnimationState(false);
        buttonManager.animationControllerShowComment.SetAnimationState(true);
        buttonManager.SetInteractShowCommentBtn(false);
        buttonManager.SetInteractAskCommentBtn(false);

        voteManager.votePanel.commentManager.HideCommentInput();
        voteManager.votePanel.ShowResults(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.participants, voteManager.voteManagerData.votes);

        //initBtn
        if (voteManager.gameManager.userRole.vote)
        {
            voteManager.votePanel.ToggleAdminButton(true);
        }
    }

    /// <summary>
    /// In RESULT the comment goes into the live votes list. In END it goes into the results group
    /// whose first vote matches the subject and remake. For example, idSubject 3 and remakePhase 1
    /// select the group whose first vote has subject.id 3 and phase.remakeVotePhase 1, and then
    /// that user's vote inside it. In any other stage the comment is dropped.
    /// </summary>
    public void UpdateVoteComment(AskingComment newComment)
    {
        if (voteTime == VoteTime.RESULT)
        {
            voteManager.voteManagerData.votes.Find(x => x.idUser == newComment.idUser).comment = newComment.comment;
            voteManager.votePanel.userBubbleManager.ManageCommentIcon(newComment.idUser);
            // The show-comment button becomes interactable only if the last highlighted bubble
            // shows its comment icon. With no highlighted bubble it is false.
            buttonManager.SetInteractShowCommentBtn(voteManager.votePanel.userBubbleManager.FindLastHighlight()?.iconComment.activeSelf ?? false);
        }
        else if (voteTime == VoteTime.END)
        {
            // If no group matches, FindIndex returns -1 and indexing with it throws. Any exception
            // here is logged to the Unity console and to UserLogManager rather than thrown on.
            try
            {
                var index = voteManager.voteManagerData.results.FindIndex(x => x[0].subject.id == newComment.idSubject && x[0].phase.remakeVotePhase == newComment.remakePhase);
                voteManager.voteManagerData.results[index].Find(x => x.idUser == newComment.idUser).comment = newComment.comment;

                // The icon is refreshed only when the comment belongs to the subject and remake
                // currently on screen.
                if (voteManager.votePanel.currentSubject.id == newComment.idSubject && voteManager.voteManagerData.phase.remakeVotePhase == newComment.remakePhase)
                {
                    voteManager.votePanel.userBubbleManager.ManageCommentIcon(newComment.idUser);
                    buttonManager.SetInteractShowCommentBtn(voteManager.votePanel.userBubbleManager.FindLastHighlight()?.iconComment.activeSelf ?? false);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                UserLogManager.Instance.AddLog($"error : {e}");
            }
        }
    }

    /// <summary>
    /// Keeps the same subject and adds one remake, so phase (2,0) becomes (2,1). It then clears the
    /// previous round's votes before restarting the timer.
    /// </summary>
    public void RestartVotePhase()
    {
        voteTime = VoteTime.VOTING;
        voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.phase.votePhase, voteManager.voteManagerData.phase.remakeVotePhase + 1);
        buttonManager.animationControllerShowComment.SetAnimationState(false);
        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.HideUserScroll();
        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);

        voteManager.voteManagerData.votes.Clear();
        voteManager.votePanel.StartTimer();

        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }

    }

    /// <summary>
    /// True while a later subject exists. With 3 subjects, votePhase 0 and 1 give true and 2 gives
    /// false.
    /// </summary>
    public bool HasNextSubject()
    {
        return voteManager.voteManagerData.phase.votePhase < voteManager.voteManagerData.subjects.Count - 1;
    }

    /// <summary>
    /// Moves to the next subject and resets the remake count, so (1,2) becomes (2,0). Expects
    /// HasNextSubject to be true; otherwise the subjects index below is out of range.
    /// </summary>
    public void NextVotePhase()
    {
        voteTime = VoteTime.VOTING;
        voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.phase.votePhase + 1, 0);
        buttonManager.animationControllerVoting.SetAnimationState(true);
        buttonManager.animationControllerShowComment.SetAnimationState(false);
        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.HideUserScroll();
        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);
        voteManager.votePanel.SetSubjectText(voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase].name);
        voteManager.votePanel.currentSubject = voteManager.voteManagerData.subjects[voteManager.voteManagerData.phase.votePhase];
        voteManager.voteManagerData.votes.Clear();
        voteManager.votePanel.StartTimer();

        if (voteManager.voteManagerData.modelTypeSelected == VoteModelType.YN)
        {
            voteManager.votePanel.voteBool.SpawnSubjectBox(voteManager.votePanel.currentSubject.name);
            buttonManager.animationControllerVoting.SetAnimationState(false);
        }
        else
        {
            buttonManager.animationControllerVoting.SetAnimationState(true);
        }
    }

    /// <summary>
    /// Shows the end and comment buttons, and for a role with the vote flag also the ask-comment
    /// button.
    /// </summary>
    public void EndPhase()
    {
        voteTime = VoteTime.END;
        buttonManager.animationControllerEnd.SetAnimationState(true);
        buttonManager.animationControllerShowComment.SetAnimationState(true);
        voteManager.votePanel.ToggleAdminButton(false);
        voteManager.votePanel.stillVotingTxt.SetActive(false);
        buttonManager.SetInteractShowCommentBtn(false);
        buttonManager.SetInteractAskCommentBtn(false);
        //animation ButtonToggle
        if (voteManager.gameManager.userRole.vote)
        {
            buttonManager.animationControllerAskComment.SetAnimationState(true);
        }

        votePanelObj.SetActive(true);

        // Empty result groups are removed so that dropdown entry i matches results[i]. The removal
        // happens in a second loop because removing from the list inside the foreach would throw
        // InvalidOperationException.
        List<string> subjects = new List<string>();
        List<List<Vote>> toRemove = new List<List<Vote>>();
        foreach (List<Vote> results in voteManager.voteManagerData.results)
        {
            if (results.Count == 0) toRemove.Add(results);
            else subjects.Add(results[0].subject.name);
        }
        foreach(var result in toRemove)
        {
            voteManager.voteManagerData.results.Remove(result);
        }
        voteManager.votePanel.SetDropDown(subjects);
        voteManager.votePanel.ToggleDdSubject(true);
        voteManager.votePanel.SetSubjectText("");

        //initial vote
        voteManager.votePanel.ResetVote(voteManager.voteManagerData.modelTypeSelected);
        // Shows the first group and makes votes refer to that same list. Its subject and phase
        // become current, which UpdateVoteComment compares against.
        if (voteManager.voteManagerData.results.Count > 0)
        {
            voteManager.votePanel.ShowResults(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.participants, voteManager.voteManagerData.results[0]);
            voteManager.voteManagerData.votes = voteManager.voteManagerData.results[0];
            voteManager.votePanel.currentSubject = voteManager.voteManagerData.results[0][0].subject;
            voteManager.voteManagerData.SetPhase(voteManager.voteManagerData.results[0][0].phase.votePhase, voteManager.voteManagerData.results[0][0].phase.remakeVotePhase);
        }
    }

    #endregion
}
