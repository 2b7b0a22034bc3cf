/*
 * Serializable data classes sent to and from the server as JSON through JsonUtility, and also kept
 * as client state. Vote holds the user, comment, subject and phase. Each subclass adds a voteData
 * field typed for one vote model. The generic wrappers, constrained to Vote, let one handler parse
 * snapshots for any vote kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Subject
{ 
    public int id;
    public string name;
}

#region Handle WaitingRoom
[Serializable]
public class OpenRoomProperties
{
    public string voteType;
    public VoteModelType modelType;
    public List<Subject> subjects;
    public int timerMax;
    public int idVoteViewer;
    public string title;
}

[Serializable]
public class VoteParticipant
{
    public int id;
    public string name;
}

[Serializable]
public class ParticipantWrapper
{
    public List<VoteParticipant> participants;
}

#endregion

/// <summary>
/// votePhase is an index into the subjects list. remakeVotePhase counts re-runs of the same subject
/// and goes back to 0 on the next subject.
/// </summary>
[Serializable]
public class Phase 
{
    public int votePhase;
    public int remakeVotePhase;
}

[Serializable]
public class VoteState
{
    public string stateVote;
}

[Serializable]
public class Vote
{
    public int idUser;
    public string nameUser;
    public string comment;
    /// <summary>
    /// Created with the vote so that reading subject or phase on a new Vote does not hit null.
    /// </summary>
    public Subject subject = new Subject();
    public Phase phase = new Phase();
}

[Serializable]
public class PositionVote : Vote
{
    public Vector2 voteData;
}

[Serializable]
public class SingleVote : Vote
{
    public int voteData;
}

[Serializable]
public class MultipleVote : Vote
{
    public List<int> voteData = new List<int>();
}

[Serializable]
public class BoolVote : Vote
{
    public bool voteData;
}

[Serializable]
public class VoteWrapper<T> where T : Vote
{
    public List<T> votes = new List<T>();
}

[Serializable]
public class ResultVote<T> where T : Vote
{
    public List<List<T>> results = new List<List<T>>();
}

[Serializable]
public class SubjectWrapper
{
    public List<Subject> subjects;
}

/// <summary>
/// A full room snapshot. VotePhase handles these stateVote values: waitingRoom, voting, result,
/// remake, next, end and close. timerAct starts the running round and timerMax is used for the
/// rounds after it.
/// </summary>
[Serializable]
public class RoomVoteData<T> where T : Vote
{
    public Phase phase;
    public string voteType;
    public VoteModelType modelType;
    public string stateVote;
    public int timerMax;
    public int timerAct;
    public int idVoteViewer;
    public string title;
    public List<VoteParticipant> participants = new List<VoteParticipant>();
    public List<Subject> subjects = new List<Subject>();
    public List<T> votes = new List<T>();
    public List<List<T>> results = new List<List<T>>();
}

[Serializable]
public class Voter
{
    public int nbVoted;
}

/// <summary>
/// idSubject together with remakePhase picks the end-stage result group that the comment belongs
/// to.
/// </summary>
[Serializable]
public class AskingComment
{
    public int idUser;
    public int idSubject;
    public int remakePhase;
    public string comment;
}
