/*
 * Keeps a note's reaction list and its row of reaction objects in step, both for server updates
 * and for the local user's clicks. NewServerReaction sends a received list to add, update or
 * remove, and each of these changes at most one entry per call. NewLocalReaction toggles the local
 * user on a reaction and then pushes the whole list back through SendReaction. List entry i is
 * read as child i of this transform. From the fourth reaction on, objects are either hidden and
 * queued for ShowMoreReaction or, when the row is expanded, queued for HideMoreReaction.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NoteReaction : MonoBehaviour
{
    public GameObject reactionPrefab;
    public NoteGestion noteGestion;
    public ShowMoreReaction showMoreReaction;
    public HideMoreReaction hideMoreReaction;
    /// <summary>
    /// Found in Start and looked up again in NewLocalReaction if still null, so that method works
    /// even if it runs before Start.
    /// </summary>
    NewNoteSystemManager newNoteSystemManager;

    /// <summary>
    /// Public so ReactionObject and SettingsObject can reach the member id through
    /// client.gameManager; SendReaction looks it up again if it is null.
    /// </summary>
    public WS_Client client;

    void Start()
    {
        client = FindObjectOfType<WS_Client>();
        newNoteSystemManager = FindObjectOfType<NewNoteSystemManager>();
    }

    /// <summary>
    /// The received list is the note's full reaction list. -1 removes, 0 updates and 1 adds by
    /// comparing it with the local list; any other value is only logged.
    /// </summary>
    public void NewServerReaction(int modificationState, ReactionWrapper reactionReceived)
    {
        switch (modificationState)
        {
            case -1:
                RemoveReaction(reactionReceived);
                break;
            case 0:
                UpdateReaction(reactionReceived);
                break;
            case 1:
                AddReaction(reactionReceived);
                break;
            default:
                Debug.LogWarning("Invalid modification state : " + modificationState);
                UserLogManager.Instance.AddLog(string.Format("Invalid modification state : {0}", modificationState));
                break;
        }
    }
    /// <summary>
    /// Adds the first received reaction whose reactionIndex is not yet in the local list, then
    /// stops; entries already present are left as they are even if their users differ. Example:
    /// local {0,2} and received {0,2,5} adds index 5 only.
    /// </summary>
    void AddReaction(ReactionWrapper reactionReceived)
    {
        bool reactionAlrdSeen;

        for (int j = 0; j < reactionReceived.reactionList.Count; j++)
        {
            reactionAlrdSeen = false;
            for (int i = 0; i < noteGestion.note.reactionListWrapper.reactionList.Count; i++)
            {
                if (reactionReceived.reactionList[j].reactionIndex == noteGestion.note.reactionListWrapper.reactionList[i].reactionIndex) // ForEach Reaction de la note locale
                {
                    reactionAlrdSeen = true;
                    break;
                }
            }
            if (!reactionAlrdSeen) // Si n'existe pas déjà on l'ajoute
            {
                // On ajoute a notre note
                noteGestion.note.reactionListWrapper.reactionList.Add(reactionReceived.reactionList[j]);

                GameObject reactionEmotji = Instantiate(reactionPrefab, this.transform); // Add reaction
                // After Instantiate the new object is last; moving it to childCount - 3 puts it
                // before the two children that were last, so those two stay at the end. Example: 5
                // children become 6, and the new one goes to index 3.
                reactionEmotji.transform.SetSiblingIndex(this.transform.childCount - 3);
                reactionEmotji.GetComponentInChildren<TextMeshPro>().text = reactionReceived.reactionList[j].usersId.Count.ToString(); // On indique le nombre d'utilisateur ayant ajouté cette reaction
                // reactionIndex is used directly as an index into noteReactions, so it must be in
                // that list's range.
                reactionEmotji.GetComponentInChildren<SpriteRenderer>().sprite = newNoteSystemManager.noteReactions[reactionReceived.reactionList[j].reactionIndex]; // On change l'image de la reaction
                reactionEmotji.GetComponent<ReactionObject>().reactionProperties = reactionReceived.reactionList[j];

                // Only three reactions show without expanding. If the hide button is inactive, the
                // row is collapsed, so the new object is hidden and queued for ShowMoreReaction;
                // otherwise it stays visible and is queued so HideMoreReaction can hide it later.
                if (noteGestion.note.reactionListWrapper.reactionList.Count > 3) // Si le 4eme emoji a ete mis
                {
                    if (!hideMoreReaction.gameObject.activeSelf)
                    {
                        showMoreReaction.reactionsToShow.Add(reactionEmotji); // On rajoute les emotji à ajouter
                        reactionEmotji.SetActive(false);

                        if (!showMoreReaction.gameObject.activeSelf) showMoreReaction.gameObject.SetActive(true); // Activer bouton afficher plus d'emojis
                    }
                    else
                    {
                        hideMoreReaction.reactionsToHide.Add(reactionEmotji); // On rajoute les emotji à ajouter
                    }

                }

                break;
            }
        }
    }

    /// <summary>
    /// Removes the first local reaction whose reactionIndex no longer appears in the received list,
    /// then stops. Its object is taken as child j, so list order must match child order.
    /// </summary>
    void RemoveReaction(ReactionWrapper reactionReceived)
    {
        bool nextReaction;

        for (int j = 0; j < noteGestion.note.reactionListWrapper.reactionList.Count; j++)
        {
            nextReaction = false;
            for (int i = 0; i < reactionReceived.reactionList.Count; i++)
            {
                if (noteGestion.note.reactionListWrapper.reactionList[j].reactionIndex == reactionReceived.reactionList[i].reactionIndex) // ForEach Reaction de la note
                {
                    nextReaction = true;
                    break;
                }
            }
            if (!nextReaction) // Si n'existe plus on la supprime
            {
                noteGestion.note.reactionListWrapper.reactionList.Remove(noteGestion.note.reactionListWrapper.reactionList[j]);

                // The object leaves both queues before it is destroyed, so neither button is left
                // holding it.
                if (showMoreReaction.reactionsToShow.Contains(this.transform.GetChild(j).gameObject))
                {
                    showMoreReaction.reactionsToShow.Remove(this.transform.GetChild(j).gameObject);
                }

                if (hideMoreReaction.reactionsToHide.Contains(this.transform.GetChild(j).gameObject))
                {
                    hideMoreReaction.reactionsToHide.Remove(this.transform.GetChild(j).gameObject);
                }

                Destroy(this.transform.GetChild(j).gameObject);

                // Below four reactions there is no overflow: both buttons and both queues are
                // reset, and CheckRemainingReactions turns hidden reactions back on.
                if (noteGestion.note.reactionListWrapper.reactionList.Count < 4) //Vérifier si on peut encore enlever une reaction
                {
                    showMoreReaction.gameObject.SetActive(false); // Désactiver bouton SHOW more
                    showMoreReaction.reactionsToShow.Clear();
                    hideMoreReaction.gameObject.SetActive(false); // Désactiver bouton HIDE more
                    hideMoreReaction.reactionsToHide.Clear();
                    CheckRemainingReactions();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Entries are compared by position. The first local entry whose user count differs from the
    /// received entry at the same index is replaced, along with its child's label and properties.
    /// The received list must be at least as long as the local one.
    /// </summary>
    void UpdateReaction(ReactionWrapper reactionReceived)
    {
        for(int i = 0; i < noteGestion.note.reactionListWrapper.reactionList.Count; i++) // ForEach Reaction dans la note 
        {
            if (noteGestion.note.reactionListWrapper.reactionList[i].usersId.Count != reactionReceived.reactionList[i].usersId.Count) //trouver la bonne emotji à maj
            {
                this.transform.GetChild(i).GetComponentInChildren<TextMeshPro>().text = reactionReceived.reactionList[i].usersId.Count.ToString(); // ... on maj avec le nombre d'utilisateurs ayant ajoutés cette reaction
                this.transform.GetChild(i).GetComponent<ReactionObject>().reactionProperties = reactionReceived.reactionList[i];
                noteGestion.note.reactionListWrapper.reactionList[i] = reactionReceived.reactionList[i];

                break;
            }
        }
    }

    /// <summary>
    /// With reactionReceived false, userId[0] is the clicking user, who is toggled on the reaction
    /// matching reactionSprite, and the result is sent to the server; userId must then hold at
    /// least one id. With true, an object is built from a full user list without touching the
    /// note's list or sending anything.
    /// </summary>
    public void NewLocalReaction(Sprite reactionSprite, List<string> userId, bool reactionReceived)
    {
        if(!newNoteSystemManager) newNoteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();

        if (!reactionReceived)
        {
            if (noteGestion.note.reactionListWrapper.reactionList.Count > 0)
            {
                for (int i = 0; i < noteGestion.note.reactionListWrapper.reactionList.Count; i++)
                {
                    // IndexOf gives the sprite's position in noteReactions, or -1 if it is absent;
                    // entries are matched on that position.
                    if (noteGestion.note.reactionListWrapper.reactionList[i].reactionIndex == newNoteSystemManager.noteReactions.IndexOf(reactionSprite))
                    {
                        foreach (string id in noteGestion.note.reactionListWrapper.reactionList[i].usersId)
                        {
                            if (id == userId[0])
                            {
                                // Example: users {a, b} and a clicks again, so the label shows 1
                                // and a is removed. With only {a}, the whole reaction and its
                                // object go.
                                if (noteGestion.note.reactionListWrapper.reactionList[i].usersId.Count > 1)
                                {
                                    this.transform.GetChild(i).GetComponentInChildren<TextMeshPro>().text = (noteGestion.note.reactionListWrapper.reactionList[i].usersId.Count - 1).ToString();
                                    noteGestion.note.reactionListWrapper.reactionList[i].usersId.Remove(id);
                                    SendReaction();
                                    // Returning right after Remove keeps the foreach from moving
                                    // on over the changed list, which would throw.
                                    return;
                                }
                                else
                                {
                                    noteGestion.note.reactionListWrapper.reactionList.Remove(noteGestion.note.reactionListWrapper.reactionList[i]);
                                    if (showMoreReaction.reactionsToShow.Contains(this.transform.GetChild(i).gameObject)) showMoreReaction.reactionsToShow.Remove(this.transform.GetChild(i).gameObject);
                                    if (hideMoreReaction.reactionsToHide.Contains(this.transform.GetChild(i).gameObject)) hideMoreReaction.reactionsToHide.Remove(this.transform.GetChild(i).gameObject);
                                    Destroy(this.transform.GetChild(i).gameObject);

                                    if (noteGestion.note.reactionListWrapper.reactionList.Count < 4) //Vérifier si on peut encore enlever une reaction
                                    {
                                        showMoreReaction.gameObject.SetActive(false); // Désactiver bouton SHOW more
                                        showMoreReaction.reactionsToShow.Clear();
                                        hideMoreReaction.gameObject.SetActive(false); // Désactiver bouton HIDE more
                                        hideMoreReaction.reactionsToHide.Clear();
                                    }

                                    // Runs whatever the remaining count, unlike RemoveReaction, so
                                    // the row is rechecked after every local removal.
                                    CheckRemainingReactions();

                                    SendReaction();
                                    return;
                                }
                            }
                        }
                        // Reached only when the user is not yet on this reaction: they are added
                        // and the label shows the new count.
                        noteGestion.note.reactionListWrapper.reactionList[i].usersId.Add(userId[0]);
                        this.transform.GetChild(i).GetComponentInChildren<TextMeshPro>().text = noteGestion.note.reactionListWrapper.reactionList[i].usersId.Count.ToString();

                        SendReaction();
                        return;
                    }
                }
            }

            // Ajouter la reaction
            GameObject reactionEmotji = Instantiate(reactionPrefab, this.transform); // new reaction object
            reactionEmotji.transform.SetSiblingIndex(this.transform.childCount - 3);
            reactionEmotji.GetComponentInChildren<TextMeshPro>().text = "1"; // On indique le nombre d'utilisateur ayant ajouté cette reaction
            reactionEmotji.GetComponentInChildren<SpriteRenderer>().sprite = reactionSprite; // On change l'image de la reaction

            ReactionProperties reactionProperties = new ReactionProperties();
            // A new reaction starts with just the clicking user, which is why the label is "1".
            reactionProperties.usersId.Add(userId[0]);
            reactionProperties.reactionIndex = newNoteSystemManager.noteReactions.IndexOf(reactionSprite);

            noteGestion.note.reactionListWrapper.reactionList.Add(reactionProperties);
            reactionEmotji.GetComponent<ReactionObject>().reactionProperties = reactionProperties;

            if (noteGestion.note.reactionListWrapper.reactionList.Count > 3) // Si le 4eme emoji a ete mis
            {
                if (!hideMoreReaction.gameObject.activeSelf)
                {
                    showMoreReaction.reactionsToShow.Add(reactionEmotji); // On rajoute les emotji à ajouter
                    reactionEmotji.SetActive(false);

                    if (!showMoreReaction.gameObject.activeSelf) showMoreReaction.gameObject.SetActive(true); // Activer bouton afficher plus d'emojis
                }
                else
                {
                    hideMoreReaction.reactionsToHide.Add(reactionEmotji); // On rajoute les emotji à ajouter
                }
            }


            SendReaction();
        }
        else
        {
            GameObject reactionEmotji = Instantiate(reactionPrefab, this.transform); // new reaction object
            reactionEmotji.transform.SetSiblingIndex(this.transform.childCount - 3);
            reactionEmotji.GetComponentInChildren<TextMeshPro>().text = userId.Count.ToString(); // On indique le nombre d'utilisateur ayant ajouté cette reaction
            reactionEmotji.GetComponentInChildren<SpriteRenderer>().sprite = reactionSprite; // On change l'image de la reaction
            ReactionProperties reactionProperties = new ReactionProperties();
            // The caller's list itself is stored, not a copy, so later changes to that list show
            // up in these properties.
            reactionProperties.usersId = userId;
            reactionProperties.reactionIndex = newNoteSystemManager.noteReactions.IndexOf(reactionSprite);

            reactionEmotji.GetComponent<ReactionObject>().reactionProperties = reactionProperties;

            // Here children are counted instead of list entries: with the two trailing children, a
            // sixth child is the fourth reaction. This branch only hides and queues and has no
            // expanded case.
            if (this.transform.childCount > 5) // Si le 4eme emoji a ete mis
            {
                showMoreReaction.reactionsToShow.Add(reactionEmotji); // On rajoute les emotji à ajouter
                reactionEmotji.SetActive(false);

                if (!showMoreReaction.gameObject.activeSelf) showMoreReaction.gameObject.SetActive(true); // Activer bouton afficher plus d'emojis
            }
        }
    }
    /// <summary>
    /// Restores visibility after a removal. When the row is expanded, it finds the object at
    /// sibling index 3, and if the first object queued for hiding sits below index 4, it drops that
    /// object from the hide queue. When collapsed, it turns every hidden reaction on if fewer than
    /// four remain, or else only the one at index 3, which fills the fourth slot.
    /// </summary>
    void CheckRemainingReactions()
    {
        // Passing true includes inactive objects, which are the hidden ones that may need
        // restoring.
        ReactionObject[] objects = transform.GetComponentsInChildren<ReactionObject>(true);
        foreach (ReactionObject obj in objects)
        {
            if (hideMoreReaction.gameObject.activeSelf)
            {
                if (obj.transform.GetSiblingIndex() == 3)
                {
                    if (hideMoreReaction.reactionsToHide[0].transform.GetSiblingIndex() < 4) hideMoreReaction.reactionsToHide.Remove(obj.gameObject);
                    break;
                }
            }
            else
            {
                if (!obj.gameObject.activeSelf)
                {
                    if (noteGestion.note.reactionListWrapper.reactionList.Count < 4)
                    {
                        obj.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (obj.transform.GetSiblingIndex() == 3)
                        {
                            obj.gameObject.SetActive(true);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the whole local list, not a change. The server gets the note id plus the list
    /// serialized by JsonUtility as a string, nested inside the JSON that becomes the properties
    /// field.
    /// </summary>
    void SendReaction()
    {
        JObject note = new JObject();
        note["id"] = noteGestion.note.id;
        ReactionWrapper reactionPropertiesList = new ReactionWrapper();
        reactionPropertiesList.reactionList = noteGestion.note.reactionListWrapper.reactionList;
        note["reactionListWrapper"] = JsonUtility.ToJson(reactionPropertiesList);

        DataEmit dataEmit = new DataEmit();
        dataEmit.action = "new reaction";
        dataEmit.properties = note.ToString();

        if(client == null)
        {
            // The cast needs the found client to be a WS_ViewBrainstorm, otherwise it throws
            // InvalidCastException.
            client = (WS_ViewBrainstorm)FindObjectOfType<WS_Client>();
        }
        
        client.SendData(JsonUtility.ToJson(dataEmit));
    }
}
