/*
 * Single-choice voting over the option GameObjects in choices. Each option's position in that list
 * is the integer stored in SingleVote.voteData. HandleClick keeps exactly one option selected and
 * records its index in the panel's vote. SpawnVote tallies all votes into the options' counters.
 * ShowChoiceUser highlights the option a given user picked. Start does nothing, so the Set methods
 * must be called before any of these run. VoteMultipleChoice overrides the vote-specific methods
 * for list data.
 */
using NativeWebSocket;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/*
 * Data :
 * - Input :
 * -- int 
 * - Output :
 * -- int
 */

public class VoteOneChoice : MonoBehaviour
{
    public List<GameObject> choices;

    public GameObject prefabUsernameBubble; // Bubble au dessus du choix

    public VotePhase voteManager;
    public VoteManager_Data voteManagerData;

    public VotePanel votePanel;

    protected UserBubbleManager userBubbleManager;

    protected GameObject usernameBubble; // Bubble au dessus du choix

    private void Start()
    {
    }

    public void SetPanel(VotePanel panel)
    {
        votePanel = panel;
    }

    public void SetVoteManager(VotePhase manager)
    {
        voteManager = manager;
    }

    public void SetVoteManagerData(VoteManager_Data manager)
    {
        voteManagerData = manager;
    }

    public void SetUserBubbleManager(UserBubbleManager manager)
    {
        userBubbleManager = manager;
    }


    public virtual void SpawnVote(List<Vote> votes)
    {
        UnselectAll();

        foreach (Vote v in votes)
        {
            if(v is SingleVote item)
            {
                // voteData must be a valid index into choices. Counts are added to whatever each
                // option already holds; ResetChoice sets them back to zero.
                VoteChoice choice = choices[item.voteData].GetComponent<VoteChoice>();
                choice.SetNbVote(choice.GetNbVote() + 1);
            }
        }

        // Counters are animated only after all votes are counted, so each option animates once, up
        // to its final total.
        foreach (GameObject choice in choices)
        {
            VoteChoice vChoice = choice.GetComponent<VoteChoice>();
            vChoice.UpdTxt();
        }
    }

    public int Select(GameObject choice)
    {
        // Returns -1 and changes nothing if the object is not one of the choices. Callers store
        // this return value as the vote.
        int index = choices.FindIndex(c => c == choice);

        if (index != -1)
        {
            choice.GetComponent<VoteChoice>().animationController.SetAnimationState(true);
            choice.GetComponent<VoteChoice>().clicked = true;
        }

        return index;
    }

    public int Unselect(GameObject choice)
    {
        int index = choices.FindIndex(c => c == choice);

        if (index != -1)
        {
            choice.GetComponent<VoteChoice>().animationController.SetAnimationState(false);
            choice.GetComponent<VoteChoice>().clicked = false;
        }

        return index;
    }

    public virtual void Vote(int index)
    {
        foreach (GameObject c in choices)
            Unselect(c);
    }

    public virtual void ShowChoiceUser(int id, string name)
    {
        UnselectAll();

        if (usernameBubble) Destroy(usernameBubble);

        if (id == -1) return;

        usernameBubble = Instantiate(prefabUsernameBubble, transform);
        // The bubble sits half this object's rect height above its anchor, matching VoteBool's
        // placement.
        usernameBubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,GetComponent<RectTransform>().rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;

        userBubbleManager.SetUsernameBubble(usernameBubble);

        votePanel.touchDetector.SetActive(true);

        // Uses the first vote whose idUser matches. If none is found, only the bubble is shown.
        Vote myDataVoteFromServer = voteManagerData.votes.Find(v => v.idUser == id);

        if (myDataVoteFromServer != null)
        {
            if (myDataVoteFromServer is SingleVote item)
            {
                Select(choices[item.voteData]);
            }
        }
    }

    public virtual void ResetChoice()
    {
        foreach (GameObject choice in choices)
        {
            VoteChoice vChoice = choice.GetComponent<VoteChoice>();
            vChoice.SetNbVote(0);
            vChoice.UpdTxt();

            Unselect(choice);
        }

        // -1 marks "no choice", the same value FindIndex returns for an unknown option.
        if(votePanel.myVote is SingleVote item) item.voteData = -1;
    }

    public void UnselectAll()
    {
        foreach (GameObject choice in choices)
            Unselect(choice);
    }

    public virtual void HandleClick(PointerEventData eventData,GameObject objClicked)
    {
        // Input is ignored outside the voting phase or once the panel has voted. With no VotePhase
        // assigned, only the hasVoted check applies.
        if (voteManager && voteManager.voteTime != VoteTime.VOTING)
            return;
        if (votePanel.hasVoted) return;

        VoteChoice choice = objClicked.GetComponent<VoteChoice>();

        // Clicking the already selected option does nothing, so single choice cannot be
        // deselected, only switched to another option.
        if (!choice.clicked)
        {
            // Clearing every option first keeps at most one option highlighted and flagged
            // clicked.
            UnselectAll();

            choice.clicked = true;
            int index = Select(objClicked);

            if (votePanel.myVote is SingleVote item)
                item.voteData = index;

            votePanel.buttonManager.SetInteractValidateVoteBtn(true);
            votePanel.buttonManager.SetInteractAddCommentBtn(true);
        }
    }
}
