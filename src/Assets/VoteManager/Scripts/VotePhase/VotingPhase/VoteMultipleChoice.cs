/*
 * Multiple-choice variant of VoteOneChoice. Its vote data is a list of option indices, one per
 * selected option. Clicking an option toggles it, adding or removing its index. The validate and
 * add-comment buttons stay enabled while at least one index is selected. SpawnVote and
 * ShowChoiceUser read the same list form from server votes.
 */
using NativeWebSocket;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/*
 * Data :
 * - Input :
 * -- List<bool>
 * - Output :
 * -- List<int>
 */ 

public class VoteMultipleChoice : VoteOneChoice
{
    public override void SpawnVote(List<Vote> votes)
    {
        UnselectAll();

        foreach (Vote v in votes)
        {
            if(v is MultipleVote item)
            {
                foreach (int i in item.voteData)
                {
                    // Each index must be a valid position in choices. Every selected index adds
                    // one to that option's count.
                    VoteChoice choice = choices[i].GetComponent<VoteChoice>();
                    choice.SetNbVote(choice.GetNbVote() + 1);
                    // The count animation restarts for each increment, so an option chosen by
                    // three voters is restarted three times and ends showing the full count.
                    choice.UpdTxt();
                }    
            }
        }
    }
    
    public override void ShowChoiceUser(int id, string name)
    {
        UnselectAll();

        if (usernameBubble) Destroy(usernameBubble);

        if (id == -1) return;

        usernameBubble = Instantiate(prefabUsernameBubble, transform);
        usernameBubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GetComponent<RectTransform>().rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;

        userBubbleManager.SetUsernameBubble(usernameBubble);

        votePanel.touchDetector.SetActive(true);

        Vote myVoteFromServer = voteManagerData.votes.Find(v => v.idUser == id);

        if (myVoteFromServer != null)
        {
            if (myVoteFromServer is MultipleVote item)
            {
                foreach(int i in item.voteData)
                    Select(choices[i]);
            }
        }
    }

    public override void ResetChoice()
    {
        foreach (GameObject choice in choices)
        {
            VoteChoice vChoice = choice.GetComponent<VoteChoice>();
            vChoice.SetNbVote(0);
            vChoice.UpdTxt();

            Unselect(choice);
        }

        // Emptying the list keeps the local vote consistent with the cleared highlights.
        if(votePanel.myVote is MultipleVote item) item.voteData.Clear();
    }

    public override void HandleClick(PointerEventData eventData, GameObject objClicked)
    {
        // Clicks are ignored outside the voting phase or after this panel has voted. The phase
        // check is skipped when no VotePhase is assigned.
        if (voteManager && voteManager.voteTime != VoteTime.VOTING)
            return;
        if (votePanel.hasVoted) return;

        VoteChoice choice = objClicked.GetComponent<VoteChoice>();

        if (choice.clicked)
        {
            choice.clicked = false;
            // Unselect returns the option's index in choices, which is the value stored in the
            // vote list.
            int toRemove = Unselect(objClicked);

            if (votePanel.myVote is MultipleVote item)
            {
                // List.Remove deletes the first matching index. Each index is added at most once,
                // because a selected option can only be unselected.
                item.voteData.Remove(toRemove);

                // Clearing the last selection disables validating and commenting, since an empty
                // selection is not a vote.
                if (item.voteData.Count == 0)
                {
                    votePanel.buttonManager.SetInteractValidateVoteBtn(false);
                    votePanel.buttonManager.SetInteractAddCommentBtn(false);
                }
            }
        }
        else
        {
            choice.clicked = true;

            int toAdd = Select(objClicked);
            
            if (votePanel.myVote is MultipleVote item)
                item.voteData.Add(toAdd);

            // Any selection, even a single option, enables validating and commenting.
            votePanel.buttonManager.SetInteractValidateVoteBtn(true);
            votePanel.buttonManager.SetInteractAddCommentBtn(true);
        }
    }

}
