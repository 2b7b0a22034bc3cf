/*
 * Drives the vote screen. It instantiates the prefab for the chosen vote model and builds the
 * user's vote. It sends votes, comment requests, timer ticks and close requests as JSON through
 * the WebSocket client, and it shows results per subject. It shares state with VoteManager_Data:
 * it reads the phase, participants and selected model, clears votes and results when a vote
 * starts, and overwrites votes and phase when another result subject is picked. InitializeVote
 * destroys any existing model view and creates only the one that matches the model, so the
 * switch-based methods rely on being called with that same model. The countdown coroutine only
 * raises a flag; Update sends the request.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Links a prefab to the model name that InitializeVote looks it up by (KANO, SWOT, POID_TOP, YN);
/// if a name is missing, Find returns null and reading its prefab throws.
/// </summary>
[System.Serializable]
public class Categorie
{
    public string name;
    public GameObject prefab;
}

/// <summary>
/// Payload of the newTimeElapsed request, written by JsonUtility from its public time field.
/// </summary>
public class Timer
{
    public int time;
}

public class VotePanel: MonoBehaviour
{
    /// <summary>
    /// The user's own vote; InitializeVote recreates it as the matching subclass and ValidVote
    /// fills it before sending.
    /// </summary>
    public Vote myVote;
    public Subject currentSubject;

    [Header("Vote")]
    public bool hasVoted = false;

    [Header("Models")]
    public VotePosition votePosition;
    public VoteOneChoice voteOneChoice;
    public VoteMultipleChoice voteMultipleChoice;
    public VoteBool voteBool;

    [Header("Manager")]
    public VoteManager voteManager;
    public UserBubbleManager userBubbleManager;
    public CommentManager commentManager;

    [Header("Categories")]
    public List<Categorie> categories = new List<Categorie>();
    public Transform categorieParent;

    [Header("SubjectName")]
    public TextMeshProUGUI subjectNameTxt;

    [Header("UserScroll")]
    public GameObject userScroll;
    public GameObject touchDetector;

    [Header("Timer")]
    public GameObject timerTxt;
    /// <summary>
    /// Seconds left in the countdown; StartTimer and StopTimer set it back to timerDuration.
    /// </summary>
    public int timeLeft;
    public int timerDuration = 3;
    private Coroutine timerCoroutine;
    private bool isTimerRunning = false;
    /// <summary>
    /// Set by TimerRoutine and read by Update; it carries each tick from the coroutine to the send
    /// in Update.
    /// </summary>
    private bool sendTimer = false;

    [Header("EndPhase")]
    public GameObject stillVotingTxt;
    public GameObject dropdownSubjectObj;
    /// <summary>
    /// Cached by SetDropDown and read by ChangeResult, so SetDropDown must run first.
    /// </summary>
    private TMP_Dropdown subjectDd;

    [Header("Buttons")]
    public ButtonsVoteManager buttonManager;
    public FlexibleAnimationController animationController;

    /// <summary>
    /// Clears the flag before sending, so each flagged tick produces exactly one newTimeElapsed
    /// request carrying the timeLeft of that moment.
    /// </summary>
    private void Update()
    {
        if (sendTimer)
        {
            sendTimer = false;
            Timer sendingTimer = new Timer()
            {
                time = timeLeft,
            };
            voteManager.wsClient.CreateRequest("newTimeElapsed", JsonUtility.ToJson(sendingTimer));
        }
    }

    /// <summary>
    /// Destroys any model view left from an earlier vote and resets hasVoted and the timer. It then
    /// instantiates the model's prefab under categorieParent, wires it to this panel, the vote
    /// phase, the shared data and the bubble manager, and creates an empty vote of the matching
    /// subclass. The YN view gets no vote phase reference, and the KANO view gets no shared data.
    /// Unity's Destroy takes effect at the end of the frame, so old views may still exist briefly.
    /// </summary>
    public void InitializeVote(VoteModelType modelTypeSelected, List<VoteParticipant> participants)
    {
        if (votePosition)
            Destroy(votePosition.gameObject);
        if (voteOneChoice) 
            Destroy(voteOneChoice.gameObject);
        if (voteMultipleChoice) 
            Destroy(voteMultipleChoice.gameObject);
        if (voteBool) 
            Destroy(voteBool.gameObject);
        hasVoted = false;
        StopTimer();

        // Without a vote phase, earlier votes and results stay in the shared data.
        if (voteManager.votePhase)
        {
            voteManager.voteManagerData.votes.Clear();
            voteManager.voteManagerData.results.Clear();
        }

        switch (modelTypeSelected)
        {
            case VoteModelType.KANO:
                GameObject positionObj = Instantiate(categories.Find(x => x.name == "KANO").prefab, categorieParent);
                votePosition = positionObj.GetComponent<VotePosition>();
                votePosition.SetPanel(this);
                if (voteManager.votePhase)
                    votePosition.SetVoteManager(voteManager.votePhase);
                votePosition.SetUserBubbleManager(userBubbleManager);
                myVote = new PositionVote();
                break;

            case VoteModelType.SWOT:
                GameObject multipleObj = Instantiate(categories.Find(x => x.name == "SWOT").prefab, categorieParent);
                voteMultipleChoice = multipleObj.GetComponent<VoteMultipleChoice>();
                voteMultipleChoice.SetPanel(this);
                if (voteManager.votePhase)
                    voteMultipleChoice.SetVoteManager(voteManager.votePhase);
                voteMultipleChoice.SetVoteManagerData(voteManager.voteManagerData);
                voteMultipleChoice.SetUserBubbleManager(userBubbleManager);
                myVote = new MultipleVote();
                break;

            case VoteModelType.POID_TOP:
                GameObject singleObj = Instantiate(categories.Find(x => x.name == "POID_TOP").prefab, categorieParent);
                voteOneChoice = singleObj.GetComponent<VoteOneChoice>();
                voteOneChoice.SetPanel(this);
                if (voteManager.votePhase)
                    voteOneChoice.SetVoteManager(voteManager.votePhase);
                voteOneChoice.SetVoteManagerData(voteManager.voteManagerData);
                voteOneChoice.SetUserBubbleManager(userBubbleManager);
                myVote = new SingleVote();
                break;

            case VoteModelType.YN:
                GameObject boolObj = Instantiate(categories.Find(x => x.name == "YN").prefab, categorieParent);
                voteBool = boolObj.GetComponent<VoteBool>();
                voteBool.SetPanel(this);
                voteBool.SetVoteManagerData(voteManager.voteManagerData);
                voteBool.SetUserBubbleManager(userBubbleManager);
                myVote = new BoolVote();
                break;
        }
        userBubbleManager.SpawnUserBubbles(participants);
    }

    public void SetSubjectText(string text)
    {
        subjectNameTxt.text = text;
    }

    /// <summary>
    /// Ignores the press while the voting button animation is still playing.
    /// </summary>
    public void TryValidVote()
    {
        if (!buttonManager.animationControllerVoting.IsPlaying())
            ValidVote();
    }

    /// <summary>
    /// Stamps myVote with the current phase, subject and user identity, locks the validate and
    /// comment buttons, and sends the vote. idMember goes through int.Parse, which throws on text
    /// that is not a number.
    /// </summary>
    public void ValidVote()
    {
        myVote.phase.votePhase = voteManager.voteManagerData.phase.votePhase;
        myVote.phase.remakeVotePhase = voteManager.voteManagerData.phase.remakeVotePhase;
        myVote.subject = currentSubject;
        myVote.idUser = int.Parse(voteManager.gameManager.idMember);
        myVote.nameUser = voteManager.gameManager.userName;

        buttonManager.SetInteractValidateVoteBtn(false);
        commentManager.ResetComment();
        buttonManager.SetInteractAddCommentBtn(false);
        hasVoted = true;
        SendVote(myVote);

        // In ALL mode the user moves on to the next subject, or after the last one sees the
        // waiting text while the timer stops; other vote types stay on the current subject.
        switch (voteManager.voteManagerData.voteType)
        {
            case VoteType.ALL:
                if (voteManager.votePhase.HasNextSubject())
                {
                    voteManager.votePhase.NextVotePhase();
                }
                else
                {
                    stillVotingTxt.SetActive(true);
                    StopTimer();
                }
                break;

            default: break;
        }
    }

    public void SendVote(Vote vote)
    {
        voteManager.wsClient.CreateRequest("newVote", JsonUtility.ToJson(vote));
    }

    /// <summary>
    /// Shows progress as voted/total; for example, 4 votes among 6 participants gives "4/6".
    /// </summary>
    public void SetStillVotingText(int nbVoted)
    {
        stillVotingTxt.GetComponent<TextMeshProUGUI>().text = nbVoted.ToString() + "/" + voteManager.voteManagerData.participants.Count.ToString();
    }

    /// <summary>
    /// Forwards to the view of the given model, so the type must match the one InitializeVote
    /// created.
    /// </summary>
    public void SpawnAllVotes(VoteModelType type, List<Vote> votes)
    {
        switch (type)
        {
            case VoteModelType.KANO:
                votePosition.SpawnVote(votes); break;

            case VoteModelType.SWOT:
                voteMultipleChoice.SpawnVote(votes); break;

            case VoteModelType.POID_TOP:
                voteOneChoice.SpawnVote(votes); break;

            case VoteModelType.YN:
                voteBool.SpawnVote(votes); break;
        }
    }

    /// <summary>
    /// Switches the panel into result mode: it stops the timer, shows the user list with comment
    /// icons, hides the touch detector, disables the voting controls and draws every vote passed
    /// in.
    /// </summary>
    public void ShowResults(VoteModelType modelTypeSelected, List<VoteParticipant> participants, List<Vote> votes)
    {
        gameObject.SetActive(true);
        StopTimer();
        userBubbleManager.ManageCommentIcon(votes);
        userScroll.SetActive(true);
        touchDetector.SetActive(false);

        buttonManager.SetInteractValidateVoteBtn(false);
        buttonManager.SetInteractAddCommentBtn(false);
        buttonManager.animationControllerVoting.SetAnimationState(false);
        SpawnAllVotes(modelTypeSelected, votes);
    }

    public void ShowTokenUser(int id)
    {
        // For -1 the name stays empty and no participant lookup is made; any other id is looked up
        // in participants.
        string username = "";
        if (id != -1)
            username = voteManager.voteManagerData.participants.Find(x => x.id == id).name;

        switch (voteManager.voteManagerData.modelTypeSelected)
        {
            case VoteModelType.KANO:
                votePosition.ShowTokenUser(id, username);
                break;

            case VoteModelType.SWOT:
                voteMultipleChoice.ShowChoiceUser(id, username);
                break;

            case VoteModelType.POID_TOP:
                voteOneChoice.ShowChoiceUser(id, username);
                break;

            case VoteModelType.YN:
                voteBool.ShowChoiceUser(id, username);
                break;
        }
    }

    /// <summary>
    /// Asks the server for a comment from the last highlighted user on the current subject, in the
    /// current remake phase. It does nothing while the ask-comment animation plays or when no user
    /// is highlighted.
    /// </summary>
    public void AskComment()
    {
        if (buttonManager.animationControllerAskComment.IsPlaying())
            return;

        UserBubble lastUserBubble = userBubbleManager.FindLastHighlight();
        if (lastUserBubble == null)
            return;

        AskingComment askingCommon = new AskingComment()
        {
            idUser = lastUserBubble.id,
            idSubject = currentSubject.id,
            remakePhase = voteManager.voteManagerData.phase.remakeVotePhase
        };
        voteManager.wsClient.CreateRequest("askComment", JsonUtility.ToJson(askingCommon));
    }

    /// <summary>
    /// Clears the model view, then returns myVote to an empty state: phases set to -1, comment
    /// emptied, the subclass data reset and a new Subject assigned. myVote must already exist, so
    /// InitializeVote must have run.
    /// </summary>
    public void ResetVote(VoteModelType type)
    {
        ClearVotes(type);
        hasVoted = false;
        myVote.phase.votePhase = -1;
        myVote.phase.remakeVotePhase = -1;
        myVote.comment = "";

        // The pattern match picks the reset for the concrete subclass; a subclass not listed here
        // keeps its data.
        switch (myVote)
        {
            case PositionVote positionVote: positionVote.voteData = new Vector2(0,0); break;
            case SingleVote singleVote: singleVote.voteData = -1; break;
            case MultipleVote multipleVote: multipleVote.voteData.Clear(); break;
            case BoolVote boolVote: boolVote.voteData = false; break;
        }

        myVote.subject = new Subject();
    }
    public void ClearVotes(VoteModelType type)
    {
        switch (type)
        {
            case VoteModelType.KANO:
                votePosition.ResetToken();
                break;

            case VoteModelType.SWOT:
                voteMultipleChoice.ResetChoice();
                break;

            case VoteModelType.POID_TOP:
                voteOneChoice.ResetChoice();
                break;

            case VoteModelType.YN:
                voteBool.ResetVote();
                break;
        }
    }

    /// <summary>
    /// Shows or hides the ask-comment and result buttons together through their animation
    /// controllers.
    /// </summary>
    public void ToggleAdminButton(bool state)
    {
        buttonManager.animationControllerAskComment.SetAnimationState(state);
        buttonManager.animationControllerResult.SetAnimationState(state);
    }

    /// <summary>
    /// Adds one option per subject in the given order, with line breaks removed so each shows on
    /// one line; ChangeResult uses the option index as the index into results.
    /// </summary>
    public void SetDropDown(List<string> subjects)
    { 
        subjectDd = dropdownSubjectObj.GetComponent<TMP_Dropdown>();
        subjectDd.ClearOptions();

        foreach (string subject in subjects)
        {
            string subjectReplace = subject.Replace("\n", "");
            subjectDd.options.Add(new TMP_Dropdown.OptionData(subjectReplace));
        }
        subjectDd.RefreshShownValue();
    }

    public void ToggleDdSubject(bool state)
    {
        dropdownSubjectObj.SetActive(state);
    }
    
    /// <summary>
    /// Shows the results for the subject picked in the dropdown. Its index selects the results
    /// list, which is redrawn and becomes the current votes; the subject and phase are taken from
    /// its first vote. Example: the second option loads results[1]. Each results list must hold at
    /// least one vote for this to work.
    /// </summary>
    public void ChangeResult()
    {
        int idSubject = subjectDd.value;

        ClearVotes(voteManager.voteManagerData.modelTypeSelected);
        SpawnAllVotes(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.results[idSubject]);

        // votes now refers to the same list object as results[idSubject], so later changes to
        // votes also change that result.
        voteManager.voteManagerData.votes = voteManager.voteManagerData.results[idSubject];
        currentSubject = voteManager.voteManagerData.votes[0].subject;
        voteManager.voteManagerData.phase = voteManager.voteManagerData.votes[0].phase;

        userBubbleManager.ManageCommentIcon(voteManager.voteManagerData.votes);
        // The null-conditional call skips showing a response when no bubble is highlighted.
        userBubbleManager.FindLastHighlight()?.ShowUserResponse();

        commentManager.ToggleUserComment(false);
    }

    public void HideUserScroll()
    {
        userScroll.SetActive(false);
        touchDetector.SetActive(false);
        userBubbleManager.FindLastHighlight()?.SetHighlight(false);
        userBubbleManager.RemoveUsernameBubble();
    }

    /// <summary>
    /// Ignored while the end animation plays. Only a user whose role allows voting sends closeVote,
    /// with a zero Vector2 as body, and clears the viewer id. The background then hides for every
    /// caller, and its callback SetStatePlayerMovement sets camera interaction.
    /// </summary>
    public void CloseVote()
    {
        if (buttonManager.animationControllerEnd.IsPlaying())
            return;
        if (voteManager.gameManager.userRole.vote)
        {
            voteManager.wsClient.CreateRequest("closeVote", JsonUtility.ToJson(new Vector2(0, 0)));
            voteManager.voteManagerData.idVoteViewer = -1;
        }
        voteManager.animationControllerBackground.SetAnimationState(false, voteManager.SetStatePlayerMovement);
    }

    /// <summary>
    /// A call while the timer is already running does nothing, so the countdown is never restarted
    /// midway.
    /// </summary>
    public void StartTimer()
    {
        if (isTimerRunning) return;

        timeLeft = timerDuration;
        timerTxt.SetActive(true);
        isTimerRunning = true;
        timerCoroutine = StartCoroutine(TimerRoutine());
    }

    /// <summary>
    /// Does nothing unless the timer is running; it resets timeLeft and hides the text before
    /// stopping the coroutine.
    /// </summary>
    public void StopTimer()
    {
        if (!isTimerRunning) return;
        timeLeft = timerDuration;
        timerTxt.SetActive(false);

        StopCoroutine(timerCoroutine);
        isTimerRunning = false;
    }

    /// <summary>
    /// Marks the timer stopped without touching the coroutine or the text. TimerRoutine calls it
    /// when it finishes, so a later StopTimer returns early and the final value stays visible.
    /// </summary>
    public void EndTimer()
    {
        isTimerRunning = false;
    }

    /// <summary>
    /// Counts down once per second from timeLeft, updating the text and flagging Update to send
    /// each new value. Example with timerDuration 3: the text shows 3, 2, 1, 0 and Update sends 2,
    /// 1, 0. The flag set after the loop falls in the same step as the last tick, so 0 is sent
    /// once. With timerDuration 0 the loop is skipped and only 0 is sent.
    /// </summary>
    private IEnumerator TimerRoutine()
    {
        timerTxt.GetComponent<TextMeshProUGUI>().text = timerDuration.ToString();
        while (timeLeft > 0)
        {
            yield return new WaitForSeconds(1f);
            timeLeft--;
            sendTimer = true;
            timerTxt.GetComponent<TextMeshProUGUI>().text = timeLeft.ToString();
        }
        sendTimer = true;
        EndTimer();
    }
}
