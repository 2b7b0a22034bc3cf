/*
 * Builds a toggle-and-dropdown row for each member in a JSON array, leaving out the current user,
 * and turns the rows' state into compact JSON arrays for brainstorm requests. GetSelectedMembers
 * lists every ticked row when a brainstorm is created. The added, updated and removed variants
 * compare the rows against a brainstorm's existing participant list so only changes are sent.
 * Entries look like {"idMb":id,"idBrRl":role}, removals carry only idMb, and an empty result is
 * the string "[]". The arrays are built by string concatenation, not by a serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MemberSelectorManager : MonoBehaviour
{
    public List<MemberSelector> memberSelectors = new List<MemberSelector>();

    public GameObject prefabMember;

    #region Secrets
    /// <summary>
    /// Typed shapes for a member record and a member list; the parsing in this class reads JObject
    /// directly instead of these types.
    /// </summary>
    public class Member
    {
        public int idMember;
        public string lastname;
        public string firstname;
        public int? idTeamLeader;
        public string libEntityRole;
    }

    // La classe Root avec la liste des membres
    public class MemberList
    {
        public List<Member> members = new List<Member>();
    }
    #endregion

    private GameManager gameManager;
    /// <summary>
    /// Any rows already under this object are destroyed at start, so only spawned members remain.
    /// </summary>
    private void Start()
    {
        ClearChild();
        gameManager = FindFirstObjectByType<GameManager>();
    }

    void Update()
    {

    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the children still sit under the transform
    /// until then, while the list is emptied at once.
    /// </summary>
    public void ClearChild()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        memberSelectors.Clear();
    }

    /// <summary>
    /// GameManager is looked up again in case this runs before Start has cached it.
    /// </summary>
    public void SpawnMember(string json)
    {
        if(gameManager == null)
            gameManager = FindFirstObjectByType<GameManager>();

        JArray members = JArray.Parse(json);
        var listManager = new List<string>();
        // Itérer sur chaque élément de l'array
        foreach (JToken member in members)
        {
            string memberJson = member.ToString();
            listManager.Add(memberJson);
        }

        foreach (var memberJson in listManager)
        {
            JObject member = JObject.Parse(memberJson);

            // The current user's own member id is skipped. Both ids are parsed as integers, so a
            // non-numeric id throws.
            if(int.Parse(member["idMember"].ToString()) == int.Parse(gameManager.idMember))
                continue;

            GameObject newMember = Instantiate(prefabMember, transform);
            MemberSelector memberSelector = newMember.GetComponent<MemberSelector>();
            memberSelector.idMember = int.Parse(member["idMember"].ToString());
            memberSelector.SetText(member["firstname"]?.ToString() + " " + member["lastname"]?.ToString());
            memberSelectors.Add(memberSelector);
  
        }
    }

    /// <summary>
    /// Dropdown indexes map to role ids as 0 → 3, 1 → 2 and anything else → 3. For example, ticked
    /// rows with ids 5 and 8 at indexes 1 and 0 give [{"idMb":5,"idBrRl":2},{"idMb":8,"idBrRl":3}].
    /// </summary>
    public string GetSelectedMembers()
    {
        string participants = "[";
        foreach (var item in memberSelectors)
        {
            if (item.toggle.isOn)
            {
                int role = item.dropdown.value;
                if(role == 0)
                    role = 3;
                else if (role == 1)
                    role = 2;
                else
                    role = 3;

                participants += "{\"idMb\":" + item.idMember.ToString() + ",\"idBrRl\":" + role + "},";
            }
        }
        // A length above 1 means at least one entry was appended, so the trailing comma is
        // dropped; with none the result stays "[]".
        if(participants.Length > 1)
            participants = participants.Remove(participants.Length - 1);

        participants += "]";
        return participants;
    }

    public string GetAddedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string participantsAdded = "[";
        foreach (var item in memberSelectors)
        {
            if (item.toggle.isOn)
            {
                // Ticked members already in the participant list are reported by
                // GetUpdatedParticipants instead.
                if (participants.Exists(x => x.idMember == item.idMember))
                {
                    continue; // Skip existing participants
                }
                int role = item.dropdown.value;
                if (role == 0)
                    role = 3;
                else if (role == 1)
                    role = 2;
                else
                    role = 3;

                participantsAdded += "{\"idMb\":" + item.idMember.ToString() + ",\"idBrRl\":" + role + "},";
            }
        }
        if (participantsAdded.Length > 1)
            participantsAdded = participantsAdded.Remove(participantsAdded.Length - 1);
        
        participantsAdded += "]";
        Debug.Log("Added participants : " + participantsAdded);
        return participantsAdded;
    }


    public string GetUpdatedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string participantsRemaining = "[";
        foreach (var item in memberSelectors)
        {
            if (item.toggle.isOn)
            {
                if (participants.Exists(x => x.idMember == item.idMember))
                {
                    // A row is listed only if its raw dropdown index differs from the stored
                    // idBrainstormRole; the mapped role id is what gets written.
                    if (participants.Exists(x => x.idMember == item.idMember && x.idBrainstormRole != item.dropdown.value))
                    {
                        int role = item.dropdown.value;
                        if (role == 0)
                            role = 3;
                        else if (role == 1)
                            role = 2;
                        else
                            role = 3;

                        participantsRemaining += "{\"idMb\":" + item.idMember.ToString() + ",\"idBrRl\":" + role + "},";
                    }
                }
            }

        }
        if (participantsRemaining.Length > 1)
            participantsRemaining = participantsRemaining.Remove(participantsRemaining.Length - 1);

        participantsRemaining += "]";
        Debug.Log("Updated participants : " + participantsRemaining);
        return participantsRemaining;
    }

    public string GetRemovedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string participantsRemoved = "[";
        foreach (var item in memberSelectors)
        {
            // An unticked row whose member is still in the participant list is reported for
            // removal, without a role.
            if (!item.toggle.isOn)
            {
                if (participants.Exists(x => x.idMember == item.idMember))
                {
                    participantsRemoved += "{\"idMb\":" + item.idMember.ToString() + "},";
                }
            }
        }
        if (participantsRemoved.Length > 1)
            participantsRemoved = participantsRemoved.Remove(participantsRemoved.Length - 1);

        participantsRemoved += "]";
        Debug.Log("Removed participants : " + participantsRemoved);
        return participantsRemoved;
    }

}
