/*
 * The yes/no voting screen. It spawns BoolVoteBehavior subject cards under parentSpawn. A card's
 * swipe calls ValidVote, which stores the boolean in the panel's BoolVote and asks the panel to
 * validate. SpawnVote later replaces the cards with a results panel counting yes and no answers.
 * ShowChoiceUser shows a name bubble and enlarges the answer that user gave. Start does nothing,
 * so SetPanel, SetVoteManagerData and SetUserBubbleManager must be called before any vote or
 * result method runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NativeWebSocket;
using UnityEngine.EventSystems;

/*
 * Data :
 * - Input :
 * -- bool
 * - Output :
 * -- bool
 */ 

public class VoteBool : MonoBehaviour
{
    [Header("Manager")]
    public VoteManager_Data voteManagerData;
    public VotePanel votePanel;
    protected UserBubbleManager userBubbleManager;

    [Header("UI")]
    public GameObject prefabUsernameBubble; // Bubble au dessus du choix

    protected GameObject usernameBubble; // Bubble au dessus du choix

    [Header("Subject")]
    public GameObject prefabSubjectBox;
    public Transform parentSpawn;

    [Header("Result")]
    public GameObject resultPanel;
    public TextMeshProUGUI noTxt;
    public TextMeshProUGUI yesTxt;

    private void Start()
    {
    }

    public void SetPanel(VotePanel panel)
    {
        votePanel = panel;
    }

    public void SetVoteManagerData(VoteManager_Data manager)
    {
        voteManagerData = manager;
    }

    public void SetUserBubbleManager(UserBubbleManager manager)
    {
        userBubbleManager = manager;
    }

    void ToggleResultPanel(bool state)
    {
        resultPanel.SetActive(state);
    }

    void SetYesTxt(string txt)
    {
        yesTxt.text = txt;
    }

    void SetNoTxt(string txt)
    {
        noTxt.text = txt;
    }

    /// <summary>
    /// The card gets its subject text immediately after instantiation, before its own Start runs on
    /// the next frame.
    /// </summary>
    public void SpawnSubjectBox(string subject)
    {
        GameObject subjectBox = Instantiate(prefabSubjectBox, parentSpawn);
        subjectBox.GetComponent<BoolVoteBehavior>().SetSubjectText(subject);
    }

    public void ValidVote(bool isTrue)
    {
        // If the panel's vote is not a BoolVote, its data is left as is, but the panel is still
        // told to validate.
        if(votePanel.myVote is BoolVote item) item.voteData = isTrue;

        votePanel.ValidVote();
    }

    public void SpawnVote(List<Vote> votes)
    {
        // Cards are removed before the results are shown, so no card can be swiped once the tally
        // is on screen.
        DestroyAllSubjectBox();

        ToggleResultPanel(true);
        
        int yes = 0;
        int no = 0;

        // Entries that are not BoolVote are ignored. For example, votes of true, true, false and a
        // SingleVote display "2" yes and "1" no.
        foreach (Vote v in votes)
        {
            if(v is BoolVote item)
            {
                if (item.voteData)
                    yes++;
                else
                    no++;
            }
        }

        SetYesTxt(yes.ToString());
        SetNoTxt(no.ToString());
    }

    /// <summary>
    /// Always clears the previous highlight and bubble first. An id of -1 therefore means "show
    /// nobody" and stops after clearing.
    /// </summary>
    public void ShowChoiceUser(int id, string name)
    {
        UnselectAll();

        if (usernameBubble) Destroy(usernameBubble);

        if (id == -1) return;

        usernameBubble = Instantiate(prefabUsernameBubble, transform);
        // The bubble is placed half of this object's rect height above its anchor.
        usernameBubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GetComponent<RectTransform>().rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;

        userBubbleManager.SetUsernameBubble(usernameBubble);

        votePanel.touchDetector.SetActive(true);

        // Takes the first vote whose idUser matches. A user with no vote gets a bubble but no
        // highlighted answer.
        Vote myVoteFromServer = voteManagerData.votes.Find(v => v.idUser == id);

        if (myVoteFromServer != null)
        {
            if (myVoteFromServer is BoolVote item)
            {
                Select(item.voteData);
            }
        }
    }

    /// <summary>
    /// Highlights an answer by raising its font size to 50. UnselectAll restores both answers to
    /// 36.
    /// </summary>
    void Select(bool voteData)
    {
        if (voteData)
        {
            yesTxt.fontSize = 50;
        }
        else
        {
            noTxt.fontSize = 50;
        }
    }

    void UnselectAll()
    {
        yesTxt.fontSize = 36;
        noTxt.fontSize = 36;
    }

    void DestroyAllSubjectBox()
    {
        // Unity's Destroy takes effect at the end of the frame, so destroying children while
        // iterating the transform does not disturb the loop.
        foreach (Transform child in parentSpawn)
            Destroy(child.gameObject);
    }

    public void ResetVote()
    {
        // Only hides the results. Subject cards are not recreated here; SpawnSubjectBox must be
        // called again for a new question.
        ToggleResultPanel(false);
    }
}
