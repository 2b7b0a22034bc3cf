/*
 * Read-only display of stored vote results. VoteViewer fills the inherited VoteManager_Data fields
 * and prepares its VotePanel much as VotePhase.EndPhase does, but it does not set a phase and it
 * turns the ask-comment button off. VoteViewerData and VoteViewerDataEmit are generic payload
 * shapes for result lists, participants and, in the emit form, placement and title.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class VoteViewer : VoteManager_Data
{
    [Header("Vote Viewer Data")]
    public int id;

    public VotePanel votePanel;

    public void Initialize(int a_id, List<Subject> a_subjects, List<List<Vote>> a_results, List<VoteParticipant> a_participants, VoteModelType a_modelType)
    {
        id = a_id;
        participants = a_participants;
        subjects = a_subjects;
        results = a_results;
        modelTypeSelected = a_modelType;

        votePanel.InitializeVote(modelTypeSelected, participants);

        // The ask-comment button is hidden and show-comment is disabled until a commented bubble
        // is picked.
        votePanel.buttonManager.ToggleAskCommentBtn(false);
        votePanel.buttonManager.SetInteractShowCommentBtn(false);
        votePanel.gameObject.SetActive(true);
        // Empty groups are removed so that dropdown entry i matches results[i].
        List<string> subjectList = new List<string>();
        List<List<Vote>> toRemove = new List<List<Vote>>();
        foreach (List<Vote> results in results)
        {
            if (results.Count == 0) toRemove.Add(results);
            else subjectList.Add(results[0].subject.name);
        }
        foreach (var result in toRemove)
        {
            results.Remove(result);
        }
        votePanel.SetDropDown(subjectList);
        votePanel.ToggleDdSubject(true);

        //initial vote
        votePanel.ResetVote(modelTypeSelected);
        if (results.Count > 0)
        {
            votePanel.ShowResults(modelTypeSelected, participants, results[0]);
            // votes refers to the same list as the first result group, and its first vote supplies
            // the shown subject.
            this.votes = results[0];
            votePanel.currentSubject = results[0][0].subject;
        }
    }
}

public class VoteViewerData<T> where T : Vote
{
    public int id;
    public VoteModelType modelTypeSelected;
    public List<List<T>> results = new List<List<T>>();
    public List<VoteParticipant> participants = new List<VoteParticipant>();
}

public class VoteViewerDataEmit<T> where T : Vote
{
    public int idVoteViewerManager;
    public Vector2 position;
    public List<Subject> subjects;
    public string title;
    public int idVoteViewer;
    public VoteModelType modelTypeSelected;
    public List<List<T>> results = new List<List<T>>();
    public List<VoteParticipant> participants = new List<VoteParticipant>();
}
