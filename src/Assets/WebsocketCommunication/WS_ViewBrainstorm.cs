/*
 * Handles server messages for the brainstorm view scene by dispatching on the action of each
 * decoded DataEmit to the managers wired in through the public fields. Note and section messages
 * rebuild property objects from the JSON, with defaults for absent fields, before handing them on.
 * Scene changes pick the mobile or desktop scene from plateforme. Vote messages drive the data,
 * phase, panel, waiting room and viewer parts of the VoteManager, and roomVoteData is resolved at
 * run time by reflection from the model type.
 */
using EnumCollection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using static NoteGestion;
using static VotePhase;
using static VoteTool;

public class WS_ViewBrainstorm : WS_Client
{
    // SPECIFIC
    public ViewManager viewBrainstormManager;
    /// <summary>
    /// The cases dereference these references without null checks, so each one used by an incoming
    /// action must be assigned in the scene.
    /// </summary>
    public Administrator admin;
    public MultipleNoteSelectionManager multipleNoteSelectionManager;
    public MultipleNoteMovementManager multipleNoteMovementManager;
    public VoteManager voteManager;
    public SectionManager sectionManager;
    public NewNoteSystemManager newNoteSystemManager;


    protected override void Start()
    {
        base.Start();

        // This runs after base.Start, and only when the role name is exactly "Organisator".
        if(gameManager.userRole.name == "Organisator") viewBrainstormManager.CreateOrganisatorPrefab();
    }

    /// <summary>
    /// Receive Server Messages and execute functions depending of the server actions
    /// </summary>
    /// <param name="bytes">the message data</param>
    public override void ReceiveServerMessage(byte[] bytes)
    {
        // Empty frames are ignored; every other message is logged with its action and properties
        // before dispatch.
        if (bytes.Length > 0)
        {
            var json = System.Text.Encoding.Default.GetString(bytes);
            DataEmit data = JsonUtility.FromJson<DataEmit>(json);
            Debug.Log("receive : " + data.action + " with : " + data.properties);

            switch (data.action)
            {
                // Common action scripted on client side
                case "ServerReady":
                    gameManager.CheckToken();
                    break;

                // The current user is joined the brainstorm
                case "brainstorm joined":
                    // The joined brainstorm's data goes to the view manager as raw text.
                    viewBrainstormManager.SetBrainstormData(data.properties);
                    break;

                // Unlike the lobby handler, this case takes properties as the room code itself
                // instead of parsing it as JSON.
                case "brainstorm found":
                    if (plateforme == "Mobile")
                    {
                        SceneManager.LoadScene("Brainstorm-View - Mobile");
                    }
                    else if (plateforme == "Desktop")
                    {
                        SceneManager.LoadScene("Brainstorm-View");
                    }
                    // On met le code du brainstorm dans gameManager room et ici du coup ...
                    gameManager.room.code = data.properties;
                    break;

                // Cannot join the waiting room, render lobby
                case "dont join":
                    // The lobby loads only when neither lobby scene is already active, so a
                    // repeated refusal does not reload it.
                    if (SceneManager.GetActiveScene().name != "BrainstormLobby" && SceneManager.GetActiveScene().name != "BrainstormLobby - Mobile")
                    {
                        if (plateforme == "Mobile")
                        {
                            SceneManager.LoadScene("BrainstormLobby - Mobile");
                        }
                        else if (plateforme == "Desktop")
                        {
                            SceneManager.LoadScene("BrainstormLobby");
                        }
                    }
                    break;

                // The current user is leaved the brainstorm normaly
                case "brainstorm leaved":
                    // A normal leave always loads the platform's lobby scene, with no check of the
                    // active scene.
                    if (plateforme == "Mobile")
                    {
                        SceneManager.LoadScene("BrainstormLobby - Mobile");
                    }
                    else if (plateforme == "Desktop")
                    {
                        SceneManager.LoadScene("BrainstormLobby");
                    }
                    break;

                // Another user left the brainstorm
                case "another user left room":
                    // The whole room object is replaced by the server's copy, not merged.
                    gameManager.room = JsonUtility.FromJson<BrainstormProperties>(data.properties);
                    break;

                // Create a note
                case "new note":
                // Both actions build the same note. Absent fields fall back to a zero position,
                // shape 0, false flags and null strings, and a missing reaction list falls back to
                // "{}".
                case "show note":
                    var noteJson = JObject.Parse(data.properties);
                    NewNoteProperties newNote = new()
                    {
                        id = noteJson["id"]?.ToString(),
                        position = noteJson["position"]?.ToObject<Vector3>() ?? Vector3.zero,
                        color = noteJson["color"]?.ToString(),
                        text = noteJson["text"]?.ToString(),
                        textColor = noteJson["textColor"]?.ToString(),
                        creatorName = noteJson["creatorName"]?.ToString(),
                        creatorNameColor = noteJson["creatorNameColor"]?.ToString(),
                        shapeIndex = noteJson["shapeIndex"]?.ToObject<int>() ?? 0,
                        isPicked = noteJson["isPicked"]?.ToObject<bool>() ?? false,
                        isAnonymous = noteJson["isAnonymous"]?.ToObject<bool>() ?? false,
                        isVisible = noteJson["isVisible"]?.ToObject<bool>() ?? false,
                        parentId = noteJson["parentId"]?.ToString(),
                        reactionListWrapper = JsonConvert.DeserializeObject<ReactionWrapper>(noteJson["reactionListWrapper"]?.ToString() ?? "{}")
                    };

                    // The four calls run in this order for every received note, each passed true,
                    // and ResetNote comes last.
                    newNoteSystemManager.SetNewNoteProperties(newNote, true);
                    newNoteSystemManager.CheckIfMyNote(true);
                    newNoteSystemManager.CreateNote(true);
                    newNoteSystemManager.ResetNote(true);
                    break;

                case "new reaction":
                    // Repérer la note
                    var reactionsJObject = JObject.Parse(data.properties);
                    var reactionsJson = reactionsJObject["reactionListWrapper"]?.ToString();
                    ReactionWrapper reactions = JsonConvert.DeserializeObject<ReactionWrapper>(reactionsJson ?? "{}");
                    var noteGestions = FindObjectsOfType<NoteGestion>();
                    // A note matches by id and must also carry a NoteMovement component on the
                    // same object; every NoteGestion in the scene is scanned for each message.
                    var noteGestion = noteGestions.FirstOrDefault(noteGestion => noteGestion.note.id == reactionsJObject["id"]?.ToString() && noteGestion.GetComponent<NoteMovement>());
                    var noteReaction = noteGestion?.GetComponentInChildren<NoteReaction>();

                    // The local reaction count is compared with the server's: local 3 and server 2
                    // gives -1, local 2 and server 3 gives 1, and equal counts give 0. If no note
                    // matched, both lifted comparisons against null are false, so control reaches
                    // the last branch, whose ?. skips the call.
                    if (noteGestion?.note.reactionListWrapper.reactionList.Count > reactions.reactionList.Count)
                    {
                        // Uncompare
                        noteReaction.NewServerReaction(-1, reactions);
                    }
                    else if (noteGestion?.note.reactionListWrapper.reactionList.Count < reactions.reactionList.Count)
                    {
                        // Compare
                        noteReaction.NewServerReaction(1, reactions);
                    }
                    else
                    {
                        // Change
                        noteReaction?.NewServerReaction(0, reactions);
                    }
                    break;

                case "update note":
                    // For an update the reset comes before the lookup and the property update,
                    // while for creation it comes last.
                    newNoteSystemManager.ResetNote(true);
                    newNoteSystemManager.CheckIfNoteExists(data.properties);
                    newNoteSystemManager.SetNotePropertiesFromUpdate(data.properties, true);
                    break;

                case "hide note":
                    // The lookup runs first, so HideNote acts on the note found from the
                    // properties.
                    newNoteSystemManager.CheckIfNoteExists(data.properties);
                    newNoteSystemManager.HideNote(true);
                    break;

                case "release note":
                    // A release applies the update without a prior reset.
                    newNoteSystemManager.CheckIfNoteExists(data.properties);
                    newNoteSystemManager.SetNotePropertiesFromUpdate(data.properties, true);
                    break;

                case "anonymous note":
                    // The anonymous note notification receives the raw properties text.
                    NotificationManager.Instance.NewAnonymeNoteNotification(data.properties);
                    break;

                // Section received
                case "new section":
                // The four section actions share one parse. Position and size default to zero
                // vectors and isPicked to false, and the action string is passed on so
                // SectionManager can tell the cases apart.
                case "update section":
                case "destroy section":
                case "section pickState update":
                    var sectionJson = JObject.Parse(data.properties);
                    SectionProperties newSection = new()
                    {
                        id = sectionJson["id"]?.ToString(),
                        name = sectionJson["name"]?.ToString(),
                        color = sectionJson["color"]?.ToString(),
                        position = (sectionJson["position"]?.ToObject<Vector3>() ?? Vector3.zero),
                        size = (sectionJson["size"]?.ToObject<Vector2>() ?? Vector2.zero),
                        isPicked = sectionJson["isPicked"]?.ToObject<bool>() ?? false,
                        parentId = sectionJson["parentId"]?.ToString()
                    };

                    // Give child information infos from the received JSON
                    if (sectionJson.TryGetValue("childrenInformation", out JToken sectionChildrenInformation))
                    {
                        newSection.childrenInformation = JsonConvert.DeserializeObject<SectionChildrenList>(sectionChildrenInformation.ToString());
                    }
                    else
                    {
                        // An absent childrenInformation key leaves an explicit null rather than an
                        // empty list.
                        newSection.childrenInformation = null;
                    }

                    sectionManager.SectionReceived(newSection, data.action);
                    break;

                case "get full json":
                    admin.SaveBrainstormInfo(data.properties);
                    break;

                // This action is matched here so it is ignored quietly instead of reaching the
                // unrecognized-action warning.
                case "change note parent":
                    break;

                case "update parent pos":
                    // The parent information is passed as raw text to the multiple-selection
                    // manager.
                    multipleNoteSelectionManager.CheckParentInformation(data.properties);
                    break;

                case "selection end":
                    multipleNoteSelectionManager.EndSelectionFromServer();
                    break;

                case "openRoomVote":
                    // One payload supplies the model, vote type, title, timer length and subjects.
                    // The tool switches to Cancel mode carrying the vote title, and the join
                    // notification is shown.
                    OpenRoomProperties openDatavRoomVote = JsonUtility.FromJson<OpenRoomProperties>(data.properties);

                    voteManager.voteManagerData.SetModelVote(openDatavRoomVote.modelType);
                    voteManager.voteManagerData.SetTypeVote(openDatavRoomVote.voteType);
                    voteManager.votePhase.ShowNotifJoinVote();
                    voteManager.voteTool.ChangeMode(Mode.Cancel, openDatavRoomVote.title);
                    voteManager.votePanel.timerDuration = openDatavRoomVote.timerMax;

                    voteManager.voteManagerData.SetSubject(openDatavRoomVote.subjects);
                    break;

                case "startRoomVote":
                    // Starting the room vote only hides the join notification.
                    voteManager.votePhase.notifJoinObj.SetActive(false);
                    break;

                case "roomVoteData":
                    // This JsonUtility pass only reads modelType; the same text is parsed again
                    // below with the concrete vote type.
                    RoomVoteData<Vote> roomVoteData = JsonUtility.FromJson<RoomVoteData<Vote>>(data.properties);
                    VoteModelType model = roomVoteData.modelType;

                    // A model mapped to type T gives RoomVoteData<T>, which Newtonsoft
                    // deserializes and hands to VotePhase.ManageRoomVoteData<T>. An unmapped model
                    // is logged and skipped.
                    if (voteManager.voteManagerData.voteTypeMappings.TryGetValue(model, out Type voteType))
                    {
                        Type genericType = typeof(RoomVoteData<>).MakeGenericType(voteType);
                        object typedData = JsonConvert.DeserializeObject(data.properties, genericType);

                        // The method is found by name, so renaming ManageRoomVoteData, overloading
                        // it or making it non-public breaks this at run time instead of at compile
                        // time.
                        MethodInfo method = typeof(VotePhase).GetMethod("ManageRoomVoteData").MakeGenericMethod(voteType);
                        method.Invoke(voteManager.votePhase, new object[] { typedData });
                    }
                    else
                    {
                        Debug.Log("ERROR : MODEL NOT RECOGNIZED -> " + model.ToString());
                        UserLogManager.Instance.AddLog("RoomVoteData - Model not recognized");
                    }
                    break;

                case "addVoteParticipant":
                    Debug.Log("addVoteParticipant");
                    // IsJsonArray picks the branch. The first branch replaces the whole
                    // participant list, opens the waiting room and starts the background
                    // animation; the second adds a single participant.
                    if (IsJsonArray(data.properties))
                    {
                        Debug.Log("Here1");
                        ParticipantWrapper participantWrapper = JsonUtility.FromJson<ParticipantWrapper>(data.properties);
                        voteManager.waitingRoom.SetParticipants(participantWrapper.participants);
                        voteManager.votePhase.ShowWaitingRoom();
                        voteManager.animationControllerBackground.SetAnimationState(true, voteManager.SetStatePlayerMovement);
                    }
                    else
                    {
                        Debug.Log("Here2");
                        VoteParticipant participant = JsonUtility.FromJson<VoteParticipant>(data.properties); ;
                        voteManager.waitingRoom.AddParticipant(participant);
                    }
                    break;

                case "removeVoteParticipant":
                    VoteParticipant participantToRemove = JsonUtility.FromJson<VoteParticipant>(data.properties);
                    // idMember must hold an integer string for int.Parse. When the removed
                    // participant is this user, the waiting room closes and the join notification
                    // shows again; otherwise only that participant's entry is removed.
                    if (participantToRemove.id == int.Parse(gameManager.idMember))
                    {
                        voteManager.votePhase.CloseWaitingVoteRoom();
                        voteManager.votePhase.ShowNotifJoinVote();
                    }
                    else
                    {
                        voteManager.waitingRoom.RemoveParticipant(participantToRemove.id);
                    }
                    break;

                case "noMoreVote":
                    Voter voter = JsonUtility.FromJson<Voter>(data.properties);
                    // The payload's nbVoted count drives the still-voting text.
                    voteManager.votePanel.SetStillVotingText(voter.nbVoted);
                    break;

                case "changeVoteState":
                    VoteState voteState = JsonUtility.FromJson<VoteState>(data.properties);
                    // The nested switch reads only stateVote, while "result" and "end" pass the
                    // whole properties on to the data object.
                    switch (voteState.stateVote)
                    {
                        case "next":
                            voteManager.votePhase.NextVotePhase();
                            break;
                        case "voting":
                            voteManager.votePanel.InitializeVote(voteManager.voteManagerData.modelTypeSelected, voteManager.voteManagerData.participants);
                            // The phase data is set to 0 and VoteResult.UNDEFINED after the panel
                            // is initialized and before the voting phase starts.
                            voteManager.voteManagerData.SetPhase(0, (int)VoteResult.UNDEFINED);
                            voteManager.votePhase.StartVotePhase();
                            break;
                        case "result":
                            voteManager.voteManagerData.SetVotes(data.properties);
                            voteManager.votePhase.StartResultVotePhase();
                            // The timer stops once the results phase starts.
                            voteManager.votePanel.StopTimer();
                            break;
                        case "remake":
                            voteManager.votePhase.RestartVotePhase();
                            break;
                        case "end":
                            voteManager.voteManagerData.SetResults(data.properties);
                            voteManager.votePhase.EndPhase();
                            break;
                        default:
                            Debug.Log("ERROR : STATE NOT RECOGNIZED -> " + voteState.stateVote);
                            UserLogManager.Instance.AddLog("State not recognized : " + voteState.stateVote);
                            break;
                    }
                    break;

                case "askComment":
                    // askComment and sendComment parse the same AskingComment shape; the first
                    // goes to the panel's comment manager and the second updates the vote phase.
                    AskingComment ask = JsonUtility.FromJson<AskingComment>(data.properties);
                    voteManager.votePanel.commentManager.AskComment(ask);
                    break;

                case "sendComment":
                    AskingComment comment = JsonUtility.FromJson<AskingComment>(data.properties);
                    voteManager.votePhase.UpdateVoteComment(comment);
                    break;

                case "getVoteViewer":
                    // The four viewer messages pass the raw properties text to the viewer
                    // collector without parsing it.
                    voteManager.voteViewerCollector.GetVoteViewers(data.properties);
                    break;

                case "newVoteViewer":
                    voteManager.voteViewerCollector.NewVoteViewer(data.properties);
                    break;

                case "moveVoteViewer":
                    voteManager.voteViewerCollector.MoveVoteViewer(data.properties);
                    break;

                case "removeVoteViewer":
                    voteManager.voteViewerCollector.RemoveVoteViewer(data.properties);
                    break;

                case "cancelVote":
                    // Cancelling returns the tool to Start mode with an empty title and hides all
                    // vote panels and the join notification.
                    voteManager.voteTool.ChangeMode(Mode.Start, "");
                    voteManager.votePhase.UnshowAllPanel();
                    voteManager.votePhase.notifJoinObj.SetActive(false);
                    break;

                // Action unrecognized
                default:
                    // An unknown action is logged to the console and to the user log, and the
                    // message is dropped.
                    Debug.LogWarning(data.action + " NOT RECOGNIZED ON WS_ViewBrainstorm");
                    UserLogManager.Instance.AddLog("Action note recognized : " + data.action);
                    break;
            }
        }
    }
}
