/*
 * Holds the client-side state of a vote: subjects, the flat vote list, per-subject results,
 * participants, the selected model, the vote type and the phase numbers. JSON from the server
 * becomes votes through two steps. The concrete Vote subclass for the selected model is looked up
 * in voteTypeMappings, and a generic wrapper built for that subclass is deserialized with
 * Newtonsoft.Json. So SetModelVote must run before the string overloads of SetVotes and
 * SetResults, and voteTypeMappings only exists after Awake.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class VoteManager_Data : MonoBehaviour
{
    [Header("Vote Data")]
    [SerializeField] public List<Subject> subjects;  
    public List<Vote> votes = new List<Vote>();
    public List<List<Vote>> results = new List<List<Vote>>();
    public List<VoteParticipant> participants = new List<VoteParticipant>();
    public int idVoteViewer = -1;
    /// <summary>
    /// Maps each model to the Vote subclass its JSON is parsed into; it is filled in Awake and is
    /// null before then.
    /// </summary>
    public Dictionary<VoteModelType, Type> voteTypeMappings;

    [Header("Vote Type")]
    public VoteType voteType;

    [Header("Vote Model")]
    public VoteModelType modelTypeSelected;

    [Header("Vote Phase")]
    public Phase phase = new Phase();

    private void Awake()
    {
        voteTypeMappings = new Dictionary<VoteModelType, Type>()
        {
            { VoteModelType.KANO , typeof(PositionVote) },
            { VoteModelType.SWOT , typeof(MultipleVote) },
            { VoteModelType.POID_TOP , typeof(SingleVote) },
            { VoteModelType.YN , typeof(BoolVote) },
        };
    }

    public void SetIdVoteViewer(int id)
    {
        idVoteViewer = id;
    }

    public void SetSubject(List<Subject> subjects)
    {
        this.subjects = subjects;
    }

    /// <summary>
    /// Appends to votes without clearing them first.
    /// </summary>
    public void SetVotes<T>(List<T> newVotes) where T : Vote
    {
        votes.AddRange(newVotes);
    }

    /// <summary>
    /// Appends parsed votes to votes. Example: with SWOT selected, the JSON is read as
    /// VoteWrapper&lt;MultipleVote&gt;, its votes field is read by reflection, and each element is
    /// cast to Vote and added. An unknown model, or a wrapper with no public field named votes,
    /// logs an error and leaves votes unchanged.
    /// </summary>
    public void SetVotes(string json)
    {
        if (voteTypeMappings.TryGetValue(modelTypeSelected, out var type))
        {
            // The closed generic type is built at runtime because the element type is only known
            // from modelTypeSelected.
            var wrapperType = typeof(VoteWrapper<>).MakeGenericType(type);
            object obj = JsonConvert.DeserializeObject(json, wrapperType);

            FieldInfo field = wrapperType.GetField("votes");
            if (field != null)
            {
                var votesList = (System.Collections.IEnumerable)field.GetValue(obj);
                foreach (var vote in votesList)
                {
                    votes.Add((Vote)vote);
                }
            }
            else
            {
                Debug.LogError($"Field 'votes' not found on type {wrapperType.Name}");
                UserLogManager.Instance.AddLog($" Field votes not found on type : {wrapperType.Name}", "SetVotes");
            }
        }
        else
        {
            Debug.LogError("ERROR : MODEL NOT RECOGNIZED -> " + modelTypeSelected.ToString());
            UserLogManager.Instance.AddLog($"Model not recognized : {modelTypeSelected}", "SetVotes");
        }
    }

    public void SetResults(string json)
    {
        // Cleared before parsing, so a failed lookup leaves results empty rather than holding the
        // previous results.
        results.Clear();
        if (voteTypeMappings.TryGetValue(modelTypeSelected, out var type))
        {
            // The JSON is read as ResultVote<T>, whose results field is walked as a sequence of
            // sequences, one inner list per subject.
            var wrapperType = typeof(ResultVote<>).MakeGenericType(type);
            object obj = JsonConvert.DeserializeObject(json, wrapperType);

            FieldInfo field = wrapperType.GetField("results");
            if (field != null)
            {
                var votesList = (System.Collections.IEnumerable)field.GetValue(obj);
                // i is the index of the inner list just added, so results[i] is always the newest
                // list. Example: subject groups of 3 and 1 votes give results of lengths 3 and 1.
                int i = 0;
                foreach (var vote in votesList)
                {
                    results.Add(new List<Vote>());
                    foreach (var voteObj in (System.Collections.IEnumerable)vote)
                    {
                        results[i].Add((Vote)voteObj);
                    }
                    i++;
                }
            }
            else
            {
                Debug.LogError($"Field 'results' not found on type {wrapperType.Name}");
                UserLogManager.Instance.AddLog($"Field results not found on type : {wrapperType.Name}", "SetResults");
            }
        }
        else
        {
            Debug.LogError($"ERROR : MODEL NOT RECOGNIZED -> {modelTypeSelected.ToString()}");
            UserLogManager.Instance.AddLog($"Model not recognized : {modelTypeSelected}", "SetResults");
        }
    }


    /// <summary>
    /// Replaces results with one List&lt;Vote&gt; per inner list of result, in the same order; an
    /// empty result leaves results empty.
    /// </summary>
    public void SetResults<T>(List<List<T>> result) where T : Vote
    {
        int i = 0;
        results.Clear();
        foreach (List<T> allSubject in result)
        {
            results.Add(new List<Vote>());
            results[i].AddRange(allSubject);
            ++i;
        }
    }

    public void SetModelVote(VoteModelType modelType)
    {
        modelTypeSelected = modelType;
    }

    public void SetTypeVote(VoteType voteType)
    {
        this.voteType = voteType;
    }

    public void SetTypeVote(string voteType)
    {
        // Enum.Parse here is case-sensitive and throws on a name that is not a VoteType member.
        this.voteType = (VoteType)Enum.Parse(typeof(VoteType), voteType);
    }

    /// <summary>
    /// Sets both counters on the shared phase object, which VotePanel.ValidVote copies into each
    /// outgoing vote.
    /// </summary>
    public void SetPhase(int valueVotePhase, int valueRemakeVotePhase)
    {
        phase.votePhase = valueVotePhase;
        phase.remakeVotePhase = valueRemakeVotePhase;
    }
}
