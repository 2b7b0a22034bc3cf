/*
 * Rebuilds the participant list from a JSON array string. Each element becomes a
 * BrainstormParticipantsProperties object and a prefab row under participantsParent that fills its
 * own labels. Earlier rows are removed first, so repeated updates replace the list rather than
 * append to it.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BrainstormParticipantsManager : MonoBehaviour
{
    public GameObject participantPrefab;
    public Transform participantsParent;

    public void ParticipantReceived(string brainstormParticipant)
    {
        // Parsing runs before clearing, so malformed JSON throws here and the existing rows stay
        // in place.
        JArray jparticipants = JArray.Parse(brainstormParticipant);
        List<string> participants = new List<string>();
        foreach (var i in jparticipants)
        {
            string data = i.ToString();
            participants.Add(data);
        }

        // Afficher les participants
        ClearParticipants();

        foreach (var i in participants)
        {
            JObject jparticipant = JObject.Parse(i);

            // Text fields use ?. so a missing key yields null, while the three id fields are cast
            // straight to int.
            BrainstormParticipantsProperties properties = new BrainstormParticipantsProperties
            {
                idMember = (int)jparticipant["idMember"],
                lastName = jparticipant["lastname"]?.ToString(),
                firstName = jparticipant["firstname"]?.ToString(),
                idInvitationState = (int)jparticipant["idInvitationState"],
                libInvitationState = jparticipant["libInvitationState"]?.ToString(),
                idBrainstormRole = (int)jparticipant["idBrainstormRole"],
                libBrainstormRole = jparticipant["libBrainstormRole"]?.ToString()
            };

            GameObject participant = Instantiate(participantPrefab, participantsParent);
            BrainstormParticipantObject participantObject = participant.GetComponent<BrainstormParticipantObject>();
            participantObject.properties = properties;
            participantObject.SetInformation();
        }
    }

    public void ClearParticipants()
    {
        // Walks children backward; Destroy takes effect at the end of the frame, so old rows still
        // count as children until then.
        for (int i = participantsParent.childCount - 1; i >= 0; i--)
        {
            Destroy(participantsParent.GetChild(i).gameObject);
        }
    }
}
