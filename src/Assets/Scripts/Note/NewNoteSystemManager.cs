/*
 * Builds, edits, hides and syncs board notes, and mirrors the same changes when they arrive from
 * the network. UI callbacks (NewPosition, NewText, NewColor, NewAnonymeState, NewShape) fill
 * localNoteProperties and raise change flags. ConfirmNote then creates or updates the note and
 * sends it through SendNote as a DataEmit with an action string. Incoming data goes into
 * receivedNoteProperties through SetNewNoteProperties and then CreateNote(true), or through
 * CheckIfNoteExists and then SetNotePropertiesFromUpdate(…, true). noteText and noteName are
 * shared cursors that TMPDistribution points at the labels of whichever note is being written, so
 * it has to run before any label write, and ResetNote clears either the local slot or the received
 * slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Michsky.UI.ModernUIPack;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class NewNoteSystemManager : MonoBehaviour
{
    /// <summary>
    /// Socket wrapper that SendNote uses to send every outgoing note message.
    /// </summary>
    [SerializeField] private WS_ViewBrainstorm ws;
    public GameManager gameManager;
    public NoteReaction noteReaction;
    [SerializeField] private ColorConverter colorConverter;
    /// <summary>
    /// Buffer for the note the local user is composing or editing; the New* callbacks write into
    /// it, and it is replaced by a fresh object on ResetNote(false), SetNewNoteProperties(…, false)
    /// and SetUpdateNote.
    /// </summary>
    public NewNoteProperties localNoteProperties;
    /// <summary>
    /// Buffer for a note that arrived from the network, filled by SetNewNoteProperties(…, true) and
    /// read by the receiveNote branches.
    /// </summary>
    public NewNoteProperties receivedNoteProperties;
    [SerializeField] private MultipleNoteSelectionManager multipleNoteSelectionManager;
    public NoteViewManager noteViewManager;
    public SectionManager sectionManager;
    
    /// <summary>
    /// Indexed by shapeIndex in ChangeNoteShape, so a shapeIndex at or past Count throws there.
    /// </summary>
    public List<Sprite> noteShapes = new List<Sprite>();
    /// <summary>
    /// Indexed by each received reaction's reactionIndex when reactions are replayed in CreateNote.
    /// </summary>
    public List<Sprite> noteReactions = new List<Sprite>();
    
    /// <summary>
    /// Per-client counter joined to idMember with '#' to build note ids; e.g. idMember "7" with the
    /// counter moving from 2 to 3 gives "7#3".
    /// </summary>
    public int noteNumber;
    private Camera cam;
    [SerializeField] private GameObject notePrefab;
    public GameObject notesParent;
    /// <summary>
    /// Existing note instance that the pending local edit applies to; set by SetUpdateNote and
    /// cleared by ResetNote(false).
    /// </summary>
    public GameObject localNoteToUpdate;
    /// <summary>
    /// Existing instance targeted by an incoming update or hide; set by CheckIfNoteExists.
    /// </summary>
    public GameObject receivedNoteToUpdate;
    /// <summary>
    /// Change flags raised by the New* callbacks, read by UpdateNote to pick which fields to send,
    /// and all cleared by ResetNote(false).
    /// </summary>
    private bool textChanged;
    private bool colorChanged;
    private bool shapeChanged;
    private bool positionChanged;
    private bool isAnonymeChanged;
    
    /// <summary>
    /// Cached shader property id, so the emission colour can be set without a string lookup on each
    /// note.
    /// </summary>
    private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
    
    [Header("Panel")] [SerializeField] public NotePanel notePanel;
    
    [Header("NOTE TMP")]
    public TextMeshPro noteText;
    public TextMeshPro noteName;
    /// <summary>
    /// Scratch array refilled on each TMPDistribution call.
    /// </summary>
    private TextMeshPro[] listTextNote;
    
    /// <summary>
    /// Maps note id to its instance. Only instantiated notes get an entry, so hidden notes and
    /// anonymous notes created locally have no key here.
    /// </summary>
    public Dictionary<string, GameObject> notesDictionary = new Dictionary<string, GameObject>();

    private void Start()
    {
        // Gives localNoteProperties a fresh object and clears the flags before any UI callback can
        // write to it.
        ResetNote(false);
        cam = Camera.main;
        gameManager = FindFirstObjectByType<GameManager>();
        sectionManager = FindFirstObjectByType<SectionManager>();
    }
    /// <summary>
    /// Stores the rounded position in the edit buffer and marks the position as changed.
    /// </summary>
    public void NewPosition(Vector3 position, bool notePicked)
    {
        // x and y are rounded to two decimals (1.23456 becomes 1.23) while z is kept as is.
        Vector3 newPositionRounded = new Vector3(
            (float)Math.Round(position.x, 2),
            (float)Math.Round(position.y, 2),
            position.z);
        localNoteProperties.position = newPositionRounded;
        localNoteProperties.isPicked = notePicked;
        positionChanged = true;
    }

    public void NewText(string text)
    {
        localNoteProperties.text = text;
        textChanged = true;
    }

    /// <summary>
    /// Stores the picked background colour together with the text and name colours derived from it,
    /// all as strings, so receivers can apply textColor and creatorNameColor directly without
    /// deriving them again.
    /// </summary>
    public void NewColor(Image imageColor)
    {
        localNoteProperties.color = colorConverter.ColorToString(imageColor.color);
        localNoteProperties.textColor = colorConverter.ColorToString(colorConverter.ChangeTextColor(imageColor.color));
        localNoteProperties.creatorNameColor = colorConverter.ColorToString(colorConverter.ChangeNameColor(imageColor.color));
        colorChanged = true;
    }

    public void NewAnonymeState(GameObject anonymeToggle)
    {
        // The toggle object must carry a SwitchManager; its isOn value becomes the anonymous
        // state.
        var switchManager = anonymeToggle.GetComponent<SwitchManager>();
        localNoteProperties.isAnonymous = switchManager.isOn;
        isAnonymeChanged = true;
    }

    public void NewShape(int shapeIndex)
    {
        localNoteProperties.shapeIndex = shapeIndex;
        shapeChanged = true;
    }

    /// <summary>
    /// Accepts "create" or "update". Every path ends with ResetNote(false), so the edit buffer,
    /// target and flags are always cleared after a confirm, including for an unknown state.
    /// </summary>
    public void ConfirmNote(string state)
    {
        switch (state)
        {
            case "create":
                // CreateNote(false) runs first so the id, position and creatorName are set on
                // localNoteProperties before it is serialized. Anonymous notes go out under a
                // different action, and for them CreateNote returns before any instance is made.
                CreateNote(false);
                if (localNoteProperties.isAnonymous == false) SendNote("new note", JsonUtility.ToJson(localNoteProperties));
                else
                {
                    SendNote("anonymous note", JsonUtility.ToJson(localNoteProperties));
                }
                break;
            case "update":
                // Pushes a copy of the note's current properties onto the undo list before
                // UpdateNote changes them, so undo can restore the pre-edit state.
                FindFirstObjectByType<Undo_Redo>().SetUndoList(new UndoRedoProperties { action = "update note", gameObject = localNoteToUpdate, noteProperties = GetNewNoteProperties(localNoteToUpdate.GetComponent<NoteGestion>().note) });
                // Sends only the changed fields as JSON, not the whole note.
                string updateNoteProperties = UpdateNote();
                SendNote("update note", updateNoteProperties);
                break;
            default:
                Debug.Log("cant confirm the note state :" + state);
                UserLogManager.Instance.AddLog("State not recognized : " + state, "ConfirmNote");
                break;
        }
        ResetNote(false);
    }

    public void CheckIfMyNote(bool receiveNote)
    {
        // If the note is a new, it's mandatory to set the note number with the id of the client
        string idMemberReceived = receivedNoteProperties.id.Split('#')[0];
        if (receiveNote && idMemberReceived == gameManager.idMember) noteNumber++;
    }

    /// <summary>
    /// Shared by local creation (receiveNote false, reads localNoteProperties) and network creation
    /// (true, reads receivedNoteProperties); every step branches on that flag.
    /// </summary>
    public void CreateNote(bool receiveNote)
    {
        if (!receiveNote)
        {
            // The counter goes up before the id is built, so the first local note gets number 1
            // more than the starting value.
            noteNumber++;
            var id = gameManager.idMember + "#" + noteNumber;
            localNoteProperties.id = id;
            
            // An anonymous local note only gets a camera-based position (z forced to 0). It
            // returns here, so it is not added to the view list or the dictionary, and no instance
            // is created locally.
            if (localNoteProperties.isAnonymous)
            {
                localNoteProperties.position = new Vector3((float)Math.Round(cam.transform.position.x, 2), (float)Math.Round(cam.transform.position.y, 2), 0);
                return;
            }
        }


        // The "--- NOTES ---" root is created lazily the first time a note is built without an
        // assigned parent.
        if (!notesParent)
        {
            notesParent = new GameObject("--- NOTES ---");
        }
        // Every note that reaches this point is listed in the note view, even when it is
        // invisible, so hidden notes stay listed without a scene object.
        noteViewManager.noteViewNotesList.Add(!receiveNote ? localNoteProperties : receivedNoteProperties);
        
        // A local note must already have isVisible true at this point or nothing is instantiated;
        // the isVisible = true set further down happens only after this check.
        if(!receiveNote && !localNoteProperties.isVisible){return;}
        if(receiveNote && !receivedNoteProperties.isVisible){return;}

        var instance = Instantiate(notePrefab, notesParent.transform);
        var noteGestion = instance.GetComponent<NoteGestion>();
        if (!receiveNote)
        { 
            noteGestion.note = localNoteProperties;    
            noteViewManager.UpdateNoteViewState();
        }
        else
        {
            noteGestion.note = receivedNoteProperties;   
            noteViewManager.UpdateNoteViewState();
        }

        // Only locally created notes record a "destroy note" undo entry, so undo removes the new
        // instance; received notes are not undoable here.
        if (!receiveNote)
        {
            notesDictionary[localNoteProperties.id] = instance;
            FindFirstObjectByType<Undo_Redo>().SetUndoList(new UndoRedoProperties { action = "destroy note", gameObject = instance });
        }
        else
        {
            notesDictionary[receivedNoteProperties.id] = instance;
        }

        if (!multipleNoteSelectionManager.defaultNoteParent)
        {
            multipleNoteSelectionManager.defaultNoteParent = notesParent;
        }

        if (!receiveNote)
        {
            // A local note is placed at the camera's x and y, rounded to two decimals, with z 0;
            // any position set earlier by NewPosition is overwritten.
            Vector3 newPositionRounded = (new Vector3(
                (float)Math.Round(cam.transform.position.x, 2),
                (float)Math.Round(cam.transform.position.y, 2),
                0));
            localNoteProperties.position = newPositionRounded;
            instance.transform.localPosition = localNoteProperties.position;
        }
        else
        {
            instance.transform.localPosition = receivedNoteProperties.position;
        }

        // Random tilt; the int overload of Random.Range excludes its max, so the angle is a whole
        // number from -5 to 4 degrees.
        instance.transform.Rotate(0, 0, Random.Range(-5, 5));
        
        // Must run before the noteText and noteName writes below, or they would change the labels
        // of a previously handled note.
        TMPDistribution(instance);

        if (!receiveNote)
        {
            // The colour is applied to the renderer tint, the material colour and the emission
            // colour.
            instance.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(localNoteProperties.color);
            instance.GetComponent<SpriteRenderer>().material.color = colorConverter.StringToColor(localNoteProperties.color);
            instance.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor, colorConverter.StringToColor(localNoteProperties.color));
            ChangeNoteShape(instance, localNoteProperties.shapeIndex);
            noteText.text = localNoteProperties.text;

            if (localNoteProperties.isAnonymous == false)
            {
                noteName.text = gameManager.userName;
            }
            else
            {
                noteName.text = "Anonymous";
            }
            
            // The creator name stored with the note is whatever label was shown: the user's name,
            // or "Anonymous".
            localNoteProperties.creatorName = noteName.text;
            localNoteProperties.isVisible = true;
            
            // Local label colours are derived from the background again; the received branch uses
            // the textColor and creatorNameColor strings sent by the author.
            noteText.color = colorConverter.ChangeTextColor(colorConverter.StringToColor(localNoteProperties.color));
            noteName.color = colorConverter.ChangeNameColor(colorConverter.StringToColor(localNoteProperties.color));
            
        }
        else
        {
            instance.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(receivedNoteProperties.color);
            instance.GetComponent<SpriteRenderer>().material.color = colorConverter.StringToColor(receivedNoteProperties.color);
            instance.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor, colorConverter.StringToColor(receivedNoteProperties.color));
            ChangeNoteShape(instance, receivedNoteProperties.shapeIndex);
            noteText.text = receivedNoteProperties.text;
            if (receivedNoteProperties.isAnonymous == false)
            {
                noteName.text = receivedNoteProperties.creatorName;
            }
            else
            {
                // An anonymous received note has its stored creatorName replaced too, not only the
                // label shown.
                receivedNoteProperties.creatorName = "Anonymous";
                noteName.text = "Anonymous";
            }
            noteText.color = colorConverter.StringToColor(receivedNoteProperties.textColor);
            noteName.color = colorConverter.StringToColor(receivedNoteProperties.creatorNameColor);
            // Any parentId other than the empty string makes CheckIfParentExists try to move the
            // note into the matching section; if no section matches, the note stays under
            // notesParent.
            if (receivedNoteProperties.parentId != string.Empty)
            {
                CheckIfParentExists(instance, receivedNoteProperties.parentId, true);
            }
            
        }

        // Unity builds a PolygonCollider2D outline from the SpriteRenderer's sprite when the
        // component is added, so this runs after ChangeNoteShape has set the sprite.
        instance.AddComponent<PolygonCollider2D>();
        instance.GetComponent<PolygonCollider2D>().isTrigger = true;
        if (instance.transform.GetChild(5).gameObject.activeSelf) instance.transform.GetChild(5).gameObject.SetActive(false);

        // Received reactions are replayed one by one on the NoteReaction found in the note's
        // children. If none is found, the method returns at the first loop pass.
        if (receiveNote)
        {
            if (receivedNoteProperties.reactionListWrapper.reactionList.Count > 0)
            {
                noteReaction = instance.GetComponentInChildren<NoteReaction>();
                for (int i = 0; i < receivedNoteProperties.reactionListWrapper.reactionList.Count; i++)
                {
                    if (noteReaction == null) return;
                    noteReaction.NewLocalReaction(noteReactions[receivedNoteProperties.reactionListWrapper.reactionList[i].reactionIndex],
                        receivedNoteProperties.reactionListWrapper.reactionList[i].usersId, true);
                }
            }
        }
        
    }

    /// <summary>
    /// Returns the JSON sent as "update note": always the id, plus only the fields whose flags are
    /// set. It also applies the changes to localNoteToUpdate.
    /// </summary>
    public string UpdateNote()
    {
        JObject updateObject = new JObject();
        updateObject["id"] = localNoteProperties.id;
        // Points the label cursors at the edited note before text or colours are written.
        TMPDistribution(localNoteToUpdate);
        // A position change returns early with only id, position and isPicked. Text, colour, shape
        // or anonymous changes flagged in the same edit are neither sent nor applied, and the view
        // list and NoteGestion are not updated on this path.
        if (positionChanged)
        {
            // The position comes from the instance's current transform, not the value passed to
            // NewPosition; x and y are rounded for sending but stored unrounded in
            // localNoteProperties.
            updateObject["position"] = new JObject
            {
                ["x"] = (float)Math.Round(localNoteToUpdate.transform.localPosition.x, 2),
                ["y"] = (float)Math.Round(localNoteToUpdate.transform.localPosition.y, 2),
                ["z"] = localNoteToUpdate.transform.localPosition.z
            };
            localNoteProperties.position = localNoteToUpdate.transform.localPosition;
            updateObject["isPicked"] = localNoteProperties.isPicked;
            return updateObject.ToString();
        }
        
        if (textChanged)
        {
            UserLogManager.Instance.AddLog("Update note text");
            updateObject["text"] = localNoteProperties.text;
            noteText.text = localNoteProperties.text;
        }
        // All three colour strings are sent together, so receivers can apply them without deriving
        // the text and name colours themselves.
        if (colorChanged)
        {
            UserLogManager.Instance.AddLog("Update note color");
            updateObject["color"] = localNoteProperties.color;
            updateObject["textColor"] = localNoteProperties.textColor;
            updateObject["creatorNameColor"] = localNoteProperties.creatorNameColor;
            localNoteToUpdate.GetComponent<SpriteRenderer>().color = colorConverter.StringToColor(localNoteProperties.color);
            localNoteToUpdate.GetComponent<SpriteRenderer>().material.color = colorConverter.StringToColor(localNoteProperties.color);
            localNoteToUpdate.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor, colorConverter.StringToColor(localNoteProperties.color));
            noteText.color = colorConverter.StringToColor(localNoteProperties.textColor);
            noteName.color = colorConverter.StringToColor(localNoteProperties.creatorNameColor);
        }

        if (shapeChanged)
        {
            UserLogManager.Instance.AddLog("Update note shape");
            updateObject["shapeIndex"] = localNoteProperties.shapeIndex;
            ChangeNoteShape(localNoteToUpdate, localNoteProperties.shapeIndex);
        }

        // The anonymous flag is only sent; this method changes nothing visual for it.
        if (isAnonymeChanged)
        {
            updateObject["isAnonymous"] = localNoteProperties.isAnonymous;
        }

        // On the non-position path the view list entry and the instance's NoteGestion both take
        // the edited properties.
        noteViewManager.UpdateNoteInList(localNoteProperties);
        localNoteToUpdate.GetComponent<NoteGestion>().note = localNoteProperties;
        return updateObject.ToString();
    }

    /// <summary>
    /// For a local hide, the note stays in the view list marked invisible and detached from its
    /// section, while its scene object and dictionary entry are removed. For a received hide, the
    /// note is removed from the view list altogether.
    /// </summary>
    public void HideNote(bool receiveNote)
    {
        if (!receiveNote)
        {
            // When the note sits in a section, sectionManager is given the section id and the note
            // id before parentId is cleared below.
            if (localNoteProperties.parentId != string.Empty)
            {
                sectionManager.GetSectionByID(localNoteProperties.parentId, localNoteProperties.id);
            }

            // Only the fields that change are sent: id, isVisible false and an empty parentId.
            var updateObject = new JObject();
            updateObject["id"] = localNoteProperties.id;
            updateObject["isVisible"] = false;
            updateObject["parentId"] = string.Empty;

            localNoteProperties.isVisible = false;
            localNoteProperties.parentId = string.Empty;
            noteViewManager.UpdateNoteInList(localNoteProperties);
            notesDictionary.Remove(localNoteProperties.id);
            UserLogManager.Instance.AddLog("Hide note " + localNoteProperties.id);
            SendNote("hide note", updateObject.ToString());
            Destroy(localNoteToUpdate);
            // Runs after Destroy has been scheduled, clearing the buffer, target and flags.
            ResetNote(false);
        }
        else
        {
            // receivedNoteToUpdate must have been set by CheckIfNoteExists beforehand.
            noteViewManager.RemoveNoteInList(receivedNoteToUpdate.GetComponent<NoteGestion>().note);
            notesDictionary.Remove(receivedNoteToUpdate.GetComponent<NoteGestion>().note.id);
            Destroy(receivedNoteToUpdate);
        }
    }

    /// <summary>
    /// Only the id is used from the payload. On a match, receivedNoteToUpdate is set and the label
    /// cursors move to that note. On a miss, receivedNoteToUpdate keeps its previous value, which
    /// may be null after ResetNote(true).
    /// </summary>
    public void CheckIfNoteExists(string noteProperties)
    {
        var properties = JsonUtility.FromJson<NewNoteProperties>(noteProperties);

        if (notesDictionary.TryGetValue(properties.id, out var noteGameObject))
        {
            receivedNoteToUpdate = noteGameObject;
            TMPDistribution(receivedNoteToUpdate);
        }
    }
    /// <summary>
    /// Applies a partial JSON update: every key is optional, and each key present is copied into
    /// the buffer, into the instance's NoteGestion.note and onto the visuals. The local branch
    /// needs localNoteToUpdate set, the received branch needs receivedNoteToUpdate set.
    /// </summary>
    public void SetNotePropertiesFromUpdate(string updateProperties, bool receivedNote)
    {
        var jsonObject = JObject.Parse(updateProperties);
        if (!receivedNote)
        {
            var noteGestion = localNoteToUpdate.GetComponent<NoteGestion>();
            TMPDistribution(localNoteToUpdate);
            if (jsonObject.TryGetValue("id", out var id))
            {
                localNoteProperties.id = id.ToString();
                noteGestion.note.id = localNoteProperties.id;
            }

            // The position arrives as a nested object with x, y and z members, as UpdateNote
            // writes it.
            if (jsonObject.TryGetValue("position", out var position))
            {
                localNoteProperties.position = new Vector3(
                    position.Value<float>("x"),
                    position.Value<float>("y"),
                    position.Value<float>("z"));
                localNoteToUpdate.transform.localPosition = localNoteProperties.position;
                noteGestion.note.position = localNoteProperties.position;
            }

            if (jsonObject.TryGetValue("color", out var color))
            {
                localNoteProperties.color = color.ToString();
                localNoteToUpdate.GetComponent<SpriteRenderer>().color =
                    colorConverter.StringToColor(localNoteProperties.color);
                localNoteToUpdate.GetComponent<SpriteRenderer>().material.color =
                    colorConverter.StringToColor(localNoteProperties.color);
                localNoteToUpdate.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor,
                    colorConverter.StringToColor(localNoteProperties.color));
                noteGestion.note.color = localNoteProperties.color;
            }

            if (jsonObject.TryGetValue("text", out var text))
            {
                localNoteProperties.text = text.ToString();
                noteText.text = localNoteProperties.text;
                noteGestion.note.text = localNoteProperties.text;
            }

            if (jsonObject.TryGetValue("textColor", out var textColor))
            {
                localNoteProperties.textColor = textColor.ToString();
                noteText.color = colorConverter.StringToColor(localNoteProperties.textColor);
                noteGestion.note.textColor = localNoteProperties.textColor;
            }

            if (jsonObject.TryGetValue("creatorNameColor", out var creatorNameColor))
            {
                localNoteProperties.creatorNameColor = creatorNameColor.ToString();
                noteName.color = colorConverter.StringToColor(localNoteProperties.creatorNameColor);
                noteGestion.note.creatorNameColor = localNoteProperties.creatorNameColor;
            }

            if (jsonObject.TryGetValue("isPicked", out var isPicked))
            {
                localNoteProperties.isPicked = isPicked.ToObject<bool>();
                noteGestion.note.isPicked = localNoteProperties.isPicked;
            }

            if (jsonObject.TryGetValue("isAnonymous", out var isAnonymous))
            {
                localNoteProperties.isAnonymous = isAnonymous.ToObject<bool>();
                noteGestion.note.isAnonymous = localNoteProperties.isAnonymous;
            }

            if (jsonObject.TryGetValue("shapeIndex", out var shapeIndex))
            {
                noteGestion.note.shapeIndex = localNoteProperties.shapeIndex = shapeIndex.ToObject<int>();
                ChangeNoteShape(localNoteToUpdate, localNoteProperties.shapeIndex);
            }

            // Only the local branch reads reactionListWrapper, and it stores it in the buffer
            // only, not on NoteGestion.note.
            if (jsonObject.TryGetValue("reactionListWrapper", out var reactionListWrapper))
            {
                localNoteProperties.reactionListWrapper = JsonUtility.FromJson<ReactionWrapper>(reactionListWrapper.ToString());
            }
        }
        else
        {
            var noteGestion = receivedNoteToUpdate.GetComponent<NoteGestion>();
            TMPDistribution(receivedNoteToUpdate);
            if (jsonObject.TryGetValue("id", out var id))
            {
                receivedNoteProperties.id = id.ToString();
                noteGestion.note.id = receivedNoteProperties.id;
            }

            if (jsonObject.TryGetValue("position", out var position))
            {
                receivedNoteProperties.position = new Vector3(
                    position.Value<float>("x"),
                    position.Value<float>("y"),
                    position.Value<float>("z"));
                receivedNoteToUpdate.transform.localPosition = receivedNoteProperties.position;
                noteGestion.note.position = receivedNoteProperties.position;
            }

            if (jsonObject.TryGetValue("color", out var color))
            {
                receivedNoteProperties.color = color.ToString();
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().color =
                    colorConverter.StringToColor(receivedNoteProperties.color);
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().material.color =
                    colorConverter.StringToColor(receivedNoteProperties.color);
                receivedNoteToUpdate.GetComponent<SpriteRenderer>().material.SetColor(EmissionColor,
                    colorConverter.StringToColor(receivedNoteProperties.color));
                noteGestion.note.color = receivedNoteProperties.color;
            }

            if (jsonObject.TryGetValue("text", out var text))
            {
                receivedNoteProperties.text = text.ToString();
                noteText.text = receivedNoteProperties.text;
                noteGestion.note.text = receivedNoteProperties.text;
            }

            if (jsonObject.TryGetValue("textColor", out var textColor))
            {
                receivedNoteProperties.textColor = textColor.ToString();
                noteText.color = colorConverter.StringToColor(receivedNoteProperties.textColor);
                noteGestion.note.textColor = receivedNoteProperties.textColor;
            }

            if (jsonObject.TryGetValue("creatorNameColor", out var creatorNameColor))
            {
                receivedNoteProperties.creatorNameColor = creatorNameColor.ToString();
                noteName.color = colorConverter.StringToColor(receivedNoteProperties.creatorNameColor);
                noteGestion.note.creatorNameColor = receivedNoteProperties.creatorNameColor;
            }
            
            if (jsonObject.TryGetValue("isPicked", out var isPicked))
            {
                receivedNoteProperties.isPicked = isPicked.ToObject<bool>();
                noteGestion.note.isPicked = receivedNoteProperties.isPicked;
            }

            if (jsonObject.TryGetValue("isAnonymous", out var isAnonymous))
            {
                receivedNoteProperties.isAnonymous = isAnonymous.ToObject<bool>();
                noteGestion.note.isAnonymous = receivedNoteProperties.isAnonymous;
            }

            // Here shapeIndex goes onto NoteGestion.note only, not into receivedNoteProperties.
            if (jsonObject.TryGetValue("shapeIndex", out var shapeIndex))
            {
                noteGestion.note.shapeIndex = shapeIndex.ToObject<int>();
                ChangeNoteShape(receivedNoteToUpdate, noteGestion.note.shapeIndex);
            }
            // After any set of field changes, the received branch refreshes both the view list
            // entry and any open view of this note.
            noteViewManager.UpdateNoteInList(noteGestion.note);
            noteViewManager.UpdateNoteInViewOpen(noteGestion.note);
        }
    }

    /// <summary>
    /// A received note is stored unchanged, so its reactionListWrapper must carry a list for the
    /// reaction loop in CreateNote. A local note always gets a new empty reaction list, replacing
    /// whatever it had.
    /// </summary>
    public void SetNewNoteProperties(NewNoteProperties noteProperties, bool receiveNote)
    {
        if (receiveNote)
        {
            receivedNoteProperties = noteProperties;
        }
        else
        {
            noteProperties.reactionListWrapper = new ReactionWrapper()
            {
                reactionList = new List<ReactionProperties>()
            };
            localNoteProperties = noteProperties;
        }
    }
    
    /// <summary>
    /// Edits work on a field-by-field copy of the note's properties, so the New* callbacks do not
    /// touch the note until ConfirmNote applies them.
    /// </summary>
    public void SetUpdateNote(GameObject note,NoteGestion noteGestion)
    {
        localNoteToUpdate = note;
        localNoteProperties = GetNewNoteProperties(noteGestion.note);
    }

    /// <summary>
    /// Only the slot chosen by the flag is cleared; the change flags belong to the local slot
    /// alone.
    /// </summary>
    public void ResetNote(bool receiveNote)
    {
        if (receiveNote)
        {
            receivedNoteProperties = new NewNoteProperties();
            receivedNoteToUpdate = null;
        }
        else
        {
            localNoteProperties = new NewNoteProperties();
            localNoteToUpdate = null;
            textChanged = false;
            colorChanged = false;
            shapeChanged = false;
            positionChanged = false;
            isAnonymeChanged = false;
        }
    }
    
    /// <summary>
    /// properties is already a JSON string, so it is nested inside the DataEmit JSON as an escaped
    /// string value.
    /// </summary>
    public void SendNote(string action, string properties)
    {
        var dataEmit = new DataEmit
        {
            action = action,
            properties = properties
        };
        ws.SendData(JsonUtility.ToJson(dataEmit));
    }

    /// <summary>
    /// Relies on the prefab's child order: children 0 and 3 take the same sprite as the root, and
    /// children 1 and 2 receive per-shape position, size and margins. An index above 4 still swaps
    /// the sprites but leaves the text layout as it was.
    /// </summary>
    private void ChangeNoteShape(GameObject note, int shapeIndex)
    {
        note.GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];
        note.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];
        note.transform.GetChild(3).GetComponent<SpriteRenderer>().sprite = noteShapes[shapeIndex];
        Transform creatorNameTMP = note.transform.GetChild(1);
        Transform noteTextTMP = note.transform.GetChild(2);
        switch (shapeIndex)
        {
            case 0:
                noteTextTMP.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, -1f);
                noteTextTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 1);
                creatorNameTMP.GetComponent<RectTransform>().localPosition = new Vector3(0, -0.4f, -1f);
                creatorNameTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.2f);
                noteTextTMP.GetComponent<TextMeshPro>().margin = new Vector4(0, 0, 0, 0.2f);
                creatorNameTMP.GetComponent<TextMeshPro>().margin = new Vector4(0f, 0f, 0, 0);
                break;
            case 1:
                noteTextTMP.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.1f, -1f);
                noteTextTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.8f);
                creatorNameTMP.GetComponent<RectTransform>().localPosition = new Vector3(-0.351f, 0.400f, -1f);
                creatorNameTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.2f);
                noteTextTMP.GetComponent<TextMeshPro>().margin = new Vector4(0.1627434f, 0.1749238f, 0.1664369f, 0.103412f);
                creatorNameTMP.GetComponent<TextMeshPro>().margin = new Vector4(0.3662098f, 0.01917809f, 0.2766615f, 0.05545372f);
                break;
            case 2:
                noteTextTMP.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.02794999f, -1f);
                noteTextTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.9441f);
                creatorNameTMP.GetComponent<RectTransform>().localPosition = new Vector3(0.565f, 0.371f, -1f);
                creatorNameTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.1429f);
                noteTextTMP.GetComponent<TextMeshPro>().margin = new Vector4(0.09936422f, 0.1465623f, 0.01490515f, 0f);
                creatorNameTMP.GetComponent<TextMeshPro>().margin = new Vector4(-0.01242065f, 0, -0.01242065f, 0);
                break;
            case 3:
                noteTextTMP.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.02794999f, -1f);
                noteTextTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.9441f);
                creatorNameTMP.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.208f, -1);
                creatorNameTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.1429f);
                noteTextTMP.GetComponent<TextMeshPro>().margin = new Vector4(0.08976626f, 0.3529186f, 0.08688992f, -0.09118074f);
                creatorNameTMP.GetComponent<TextMeshPro>().margin = new Vector4(0.2119315f, 0, 0.2050605f, 0);
                break;
            case 4:
                noteTextTMP.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.02794999f, -1f);
                noteTextTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.9441f);
                creatorNameTMP.GetComponent<RectTransform>().localPosition = new Vector3(0, 0.42855f, -1);
                creatorNameTMP.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 0.1429f);
                noteTextTMP.GetComponent<TextMeshPro>().margin = new Vector4(0.08976626f, 0.140389f, 0.08688992f, 0.2643237f);
                creatorNameTMP.GetComponent<TextMeshPro>().margin = new Vector4(0.2119315f, 0, 0.2050605f, 0);
                break;
        }
    }
    /// <summary>
    /// Copies each field one by one into a new object. It is used for the undo snapshot in
    /// ConfirmNote and for the edit buffer in SetUpdateNote.
    /// </summary>
    public NewNoteProperties GetNewNoteProperties(NewNoteProperties propertiesToSet)
    {
        return new NewNoteProperties()
        {
            id = propertiesToSet.id,
            position = propertiesToSet.position,
            color = propertiesToSet.color,
            text = propertiesToSet.text,
            textColor = propertiesToSet.textColor,
            creatorName = propertiesToSet.creatorName,
            creatorNameColor = propertiesToSet.creatorNameColor,
            shapeIndex = propertiesToSet.shapeIndex,
            isPicked = propertiesToSet.isPicked,
            isAnonymous = propertiesToSet.isAnonymous,
            isVisible = propertiesToSet.isVisible,
            reactionListWrapper = propertiesToSet.reactionListWrapper,
            parentId = propertiesToSet.parentId
        };
    }
    /// <summary>
    /// Finds labels by GameObject name only ("NameTMP", "NoteTMP"). If either is missing, the
    /// matching cursor keeps pointing at the previous note's label.
    /// </summary>
    public void TMPDistribution(GameObject instance)
    {
        listTextNote = instance.GetComponentsInChildren<TextMeshPro>();
        foreach (var textMesh in listTextNote)
        {
            if (textMesh.gameObject.name == "NameTMP")
            {
                noteName = textMesh;
            }
            else if (textMesh.gameObject.name == "NoteTMP")
            {
                noteText = textMesh;
            }
        }
    }

    /// <summary>
    /// Moves a note or section under the section whose id matches parentID and records it in that
    /// section's children lists. If no section matches, or the object is already under that
    /// section's notes parent, nothing changes, so a repeated call adds no duplicate list entries.
    /// </summary>
    public void CheckIfParentExists(GameObject children, string parentID, bool childrenIsNote)
    {
        // A linear search over every SectionObject in the scene; with duplicate ids the first one
        // found wins.
        var sectionList = FindObjectsByType<SectionObject>(FindObjectsSortMode.None);
        var sectionParent =
            sectionList.FirstOrDefault(item => item.sectionProperties.id == parentID);
        if (!sectionParent) return;
        if (children.transform.parent != sectionParent.notesParentInSection)
        {
            
            children.transform.SetParent(sectionParent.notesParentInSection);
            // "Section(Clone)" is the name Unity gives an instantiated prefab called Section.
            // Anything else is treated as a note and must carry NoteMovement and NoteGestion.
            if (children.transform.name == "Section(Clone)")
            {
                var sectionChildren = children.GetComponent<SectionObject>();
                sectionChildren.inSection = true;
                // The stored position is applied as a local position under the new parent, and the
                // same position is appended next to the id, so iDList and positionList stay
                // index-aligned.
                children.transform.localPosition = sectionChildren.sectionProperties.position;
                sectionParent.sectionProperties.childrenInformation.iDList.Add(sectionChildren.sectionProperties.id);
                sectionParent.sectionProperties.childrenInformation.positionList.Add(sectionChildren.sectionProperties.position);
            }
            else
            {
                children.GetComponent<NoteMovement>().noteInSection = true;
                children.GetComponent<NoteMovement>().actualSectionObject = sectionParent;
                var note = children.GetComponent<NoteGestion>();
                children.transform.localPosition = note.note.position;
                sectionParent.sectionProperties.childrenInformation.iDList.Add(note.note.id);
                sectionParent.sectionProperties.childrenInformation.positionList.Add(note.note.position);
            }
            
        }
        
    }
}
