/*
 * Shows one participant row: the name as first name, a space, then last name, plus the invitation
 * state text tinted by its value.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BrainstormParticipantObject : MonoBehaviour
{
    public Image participantImage;
    public TextMeshProUGUI participantName;

    public TextMeshProUGUI participantInv;

    public BrainstormParticipantsProperties properties;

    [Header("Colors")]
    public Color red;
    public Color green;
    public Color grey;

    public void SetInformation()
    {
        participantName.text = properties.firstName + " " + properties.lastName;
        // Only the accepted and refused strings pick a distinct colour; the no-response string and
        // any unknown value fall back to grey, and the raw state is displayed either way.
        switch (properties.libInvitationState)
        {
            case "no reponse":
                participantInv.color = grey;
                break;
            case "accepted":
                participantInv.color = green;
                break;
            case "refused":
                participantInv.color = red;
                break;
            default:
                participantInv.color = grey;
                break;
        }

        participantInv.text = properties.libInvitationState;
    }
}
