/*
 * Builds and keeps one VoteViewerManager per id under parentVoteViewer from JSON pushed over the
 * socket. GetVoteViewers loads a manager with its whole set of votes, NewVoteViewer adds a single
 * vote, and MoveVoteViewer and RemoveVoteViewer apply position and deletion updates. Both load
 * paths follow the same steps: find the manager in managerList or instantiate and initialise it,
 * add an icon for the vote, then fill a VoteViewerData<Vote>. ProcessVotes parses that data's
 * results using the concrete vote type chosen from modelTypeSelected. Deletion takes two steps:
 * RequestRemoveVoteViewer only sends the id out, and only RemoveVoteViewer destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;
using System.Linq;

public class VoteViewerCollector : MonoBehaviour
{
    public VoteManager voteManager;
    /// <summary>
    /// Set in Start and read whenever a new manager is created, to decide whether its delete button
    /// can be used.
    /// </summary>
    private GameManager gameManager;

    [Header("VoteViewer")]
    public Transform parentVoteViewer;

    [Header("Prefabs")]
    public GameObject prefabVoteViewerManager;

    [Header("Manager")]
    public List<VoteViewerManager> managerList = new List<VoteViewerManager>();

    public WS_ViewBrainstorm wsClient;

    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
    }
    public void GetVoteViewers(string jsonData)
    {
        // Expected keys are id, subjects, position, title and votes; for a manager that already
        // exists, only id and votes are read.
        var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);

        VoteViewerManager voteViewerManager = null;
        // An id already in managerList reuses that manager, so its subjects, position and title
        // stay as first loaded and the incoming votes are appended to it.
        if (CheckVoteViewerExist(Convert.ToInt32(jsonObject["id"]))) voteViewerManager = managerList.Find(x => x.id == Convert.ToInt32(jsonObject["id"]));
        else
        {
            GameObject voteViewerManagerCopy = Instantiate(prefabVoteViewerManager, parentVoteViewer);

            voteViewerManager = voteViewerManagerCopy.GetComponent<VoteViewerManager>();

            // Unity's JsonUtility cannot parse a bare JSON array, so the subjects array is wrapped
            // as an object field to match SubjectWrapper.
            var wrapperJsonSubjects = "{\"subjects\":" + jsonObject["subjects"].ToString() + "}";
            SubjectWrapper subjectWrapper = JsonUtility.FromJson<SubjectWrapper>(wrapperJsonSubjects);
            List<Subject> subjects = subjectWrapper.subjects;

            Vector2 position = JsonUtility.FromJson<Vector2>(jsonObject["position"].ToString());

            string title = jsonObject["title"].ToString();

            voteViewerManager.InitializeManager(Convert.ToInt32(jsonObject["id"]), subjects, position, title);

            // The new-vote control in the icon area gets both managers so that a click can start a
            // vote for this container; if no such control is found, this step is skipped.
            VoteViewerNewVote voteViewerNewVote = voteViewerManager.iconParent.GetComponentInChildren<VoteViewerNewVote>();
            if (voteViewerNewVote != null)
            {
                voteViewerNewVote.SetVoteManager(voteManager);
                voteViewerNewVote.SetVoteViewerManager(voteViewerManager);
            }

            voteViewerManager.SetVoteViewerCollector(this);

            // Only users whose role allows voting get an interactable delete button.
            voteViewerManager.SetInteractBtnDel(gameManager.userRole.vote);

            // Registered only after setup succeeds; an exception above leaves the instantiated
            // object outside managerList.
            managerList.Add(voteViewerManager);
        }

        // Each element of votes carries id, modelTypeSelected, participants and results, and
        // becomes one icon plus one VoteViewerData on the manager.
        var jsonVotes = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonObject["votes"].ToString());

        foreach (var voteObject in jsonVotes)
        {
            VoteViewerData<Vote> voteViewerData = new VoteViewerData<Vote>();

            // The integer is cast straight to the enum; a value that matches none of the cases
            // below still gets an icon and a data entry, but no results are parsed for it.
            VoteModelType modelTypeSelected = (VoteModelType)Convert.ToInt32(voteObject["modelTypeSelected"]);


            var wrapperJsonParticipants = "{\"participants\":" + voteObject["participants"].ToString() + "}";
            ParticipantWrapper participantWrapper = JsonUtility.FromJson<ParticipantWrapper>(wrapperJsonParticipants);
            List<VoteParticipant> participants = participantWrapper.participants;

            voteViewerData.id = Convert.ToInt32(voteObject["id"]);
            voteViewerData.participants = participants;
            voteViewerData.modelTypeSelected = modelTypeSelected;

            voteViewerManager.AddIcon(Convert.ToInt32(voteObject["id"]), modelTypeSelected);

            // Wrapping results under a results key gives the text the same shape as a
            // VoteViewerDataEmit payload, so ProcessVotes can parse both this string and the raw
            // message in NewVoteViewer.
            string formattedJsonData = "{\"results\":" + voteObject["results"].ToString() + "}";

            // The model type picks the concrete Vote subclass, so each vote's typed voteData is
            // deserialised with the right shape.
            switch (modelTypeSelected)
            {
                case VoteModelType.KANO:
                    ProcessVotes<PositionVote>(voteViewerData, formattedJsonData);
                    break;
                case VoteModelType.SWOT:
                    ProcessVotes<MultipleVote>(voteViewerData, formattedJsonData);
                    break;
                case VoteModelType.POID_TOP:
                    ProcessVotes<SingleVote>(voteViewerData, formattedJsonData);
                    break;
                case VoteModelType.YN:
                    ProcessVotes<BoolVote>(voteViewerData, formattedJsonData);
                    break;
            }
            // ShowVoteViewer later finds this entry by the same id that was given to AddIcon
            // above.
            voteViewerManager.voteViewerDatas.Add(voteViewerData);
        }
    }

    //New Vote create from server
    public void NewVoteViewer(string jsonData)
    {
        // The payload is read twice: here as VoteViewerDataEmit<Vote> for the ids, container
        // metadata and model type, and again inside ProcessVotes with the concrete type for the
        // results.
        var voteViewerDataEmit = JsonConvert.DeserializeObject<VoteViewerDataEmit<Vote>>(jsonData);

        VoteViewerManager voteViewerManager = null;
        // idVoteViewerManager names the container and idVoteViewer the single vote inside it; a
        // vote for an unknown container creates that container from the payload's subjects,
        // position and title.
        if (CheckVoteViewerExist(voteViewerDataEmit.idVoteViewerManager)) voteViewerManager = managerList.Find(x => x.id == voteViewerDataEmit.idVoteViewerManager);
        else
        {
            GameObject voteViewerManagerInstantiate = Instantiate(prefabVoteViewerManager, parentVoteViewer);

            voteViewerManager = voteViewerManagerInstantiate.GetComponent<VoteViewerManager>();

            List<Subject> subjects = voteViewerDataEmit.subjects;
           
            Vector2 position = voteViewerDataEmit.position;

            string title = voteViewerDataEmit.title;

            voteViewerManager.InitializeManager(voteViewerDataEmit.idVoteViewerManager, subjects, position, title);

            VoteViewerNewVote voteViewerNewVote = voteViewerManager.iconParent.GetComponentInChildren<VoteViewerNewVote>();
            if (voteViewerNewVote != null)
            {
                voteViewerNewVote.SetVoteManager(voteManager);
                voteViewerNewVote.SetVoteViewerManager(voteViewerManager);
            }

            voteViewerManager.SetVoteViewerCollector(this);

            voteViewerManager.SetInteractBtnDel(gameManager.userRole.vote);

            managerList.Add(voteViewerManager);
        } 
        
        voteViewerManager.AddIcon(voteViewerDataEmit.idVoteViewer, voteViewerDataEmit.modelTypeSelected);

        VoteViewerData<Vote> voteViewerData = new VoteViewerData<Vote>();

        voteViewerData.id = voteViewerDataEmit.idVoteViewer;
        voteViewerData.participants = voteViewerDataEmit.participants;
        voteViewerData.modelTypeSelected = voteViewerDataEmit.modelTypeSelected;

        switch (voteViewerDataEmit.modelTypeSelected)
        {
            case VoteModelType.KANO:
                ProcessVotes<PositionVote>(voteViewerData, jsonData);
                break;
            case VoteModelType.SWOT:
                ProcessVotes<MultipleVote>(voteViewerData, jsonData);
                break;
            case VoteModelType.POID_TOP:
                ProcessVotes<SingleVote>(voteViewerData, jsonData);
                break;
            case VoteModelType.YN:
                ProcessVotes<BoolVote>(voteViewerData, jsonData);
                break;
        }
        voteViewerManager.voteViewerDatas.Add(voteViewerData);
    }

    /// <summary>
    /// Deserialises results as a list of inner collections of T, upcasts each inner collection to
    /// List&lt;Vote&gt; and appends it in order to voteViewerData.results. An empty results list
    /// adds nothing, and the other fields of the payload are ignored here.
    /// </summary>
    private void ProcessVotes<T>(VoteViewerData<Vote> voteViewerData, string jsonData) where T : Vote
    {
        var voteData = JsonConvert.DeserializeObject<VoteViewerDataEmit<T>>(jsonData);
        foreach (var result in voteData.results)
        {
            List<Vote> castedResults = result.Cast<Vote>().ToList();
            voteViewerData.results.Add(castedResults);
        }
    }

    private bool CheckVoteViewerExist(int id)
    {
        return managerList.Exists(x => x.id == id);
    }

    public void MoveVoteViewer(string jsonData)
    {
        // The payload has the shape sent by VoteViewerMovement; an id with no matching manager is
        // ignored.
        var voteViewerMovementData = JsonConvert.DeserializeObject<VoteViewerMovement.VoteViewerMovementData>(jsonData);

        var manager = managerList.Find(x => x.id == voteViewerMovementData.id);

        if (manager != null)
        {
            manager.voteViewerMovement.parentRectTransform.anchoredPosition = voteViewerMovementData.position;

            // Storing the position matters beyond display: VoteViewerMovement.OnDrag sends a new
            // move only when the rounded anchored position differs from this value.
            manager.position = voteViewerMovementData.position;
            manager.isMoving = voteViewerMovementData.isMoving;
        }
    }

    /// <summary>
    /// Logs each stored vote by its runtime type; a MultipleVote logs every integer of its voteData
    /// separately, and the other types log voteData as a single value.
    /// </summary>
    private void DebugVoteManager(VoteViewerManager voteViewerManager)
    {
        foreach(var voteViewerData in voteViewerManager.voteViewerDatas)
        {
            foreach(var voteParticipant in voteViewerData.results)
            {
                foreach(Vote vote in voteParticipant)
                {

                    if (vote is PositionVote)
                    {
                        Debug.Log((vote as PositionVote).voteData);
                    }else if (vote is MultipleVote)
                    {
                        var voteMultiple = vote as MultipleVote;
                        foreach (int value in voteMultiple.voteData)
                        {
                            Debug.Log(value);
                        }
                    }
                    else if (vote is SingleVote)
                    {
                        Debug.Log((vote as SingleVote).voteData);
                    }else if (vote is BoolVote)
                    {
                        Debug.Log((vote as BoolVote).voteData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Single-id payload, written by RequestRemoveVoteViewer and read back by RemoveVoteViewer.
    /// </summary>
    [System.Serializable]
    public struct IDWrapper
    {
        public int id;
    }

    /// <summary>
    /// Nothing is removed locally here. The request is sent only for an id this client knows, and
    /// the object disappears once RemoveVoteViewer runs on the incoming message.
    /// </summary>
    public void RequestRemoveVoteViewer(int id)
    {
        var voteViewerManager = managerList.Find(x => x.id == id);
        if (voteViewerManager != null)
        {
            var wrapper = new IDWrapper
            {
                id = id
            };

            wsClient.CreateRequest("removeVoteViewer", JsonUtility.ToJson(wrapper));
        }
    }

    public void RemoveVoteViewer(string data)
    {
        var wrapper = JsonUtility.FromJson<IDWrapper>(data);
        int id = wrapper.id;

        var voteViewerManager = managerList.Find(x => x.id == id);
        if (voteViewerManager != null)
        {
            // Dropped from managerList before Destroy so that later lookups by this id miss it,
            // and a repeated removal for the same id does nothing.
            managerList.Remove(voteViewerManager);

            Destroy(voteViewerManager.gameObject);
        }
    }
}
