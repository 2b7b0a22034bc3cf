/*
 * One participant: member id, names, and invitation state and brainstorm role, each as id and
 * label.
 */
using System;

[Serializable]
public class BrainstormParticipantsProperties
{
    public int idMember;
    public string lastName;
    public string firstName;
    public int idInvitationState;
    public string libInvitationState;
    public int idBrainstormRole;
    public string libBrainstormRole;
}
