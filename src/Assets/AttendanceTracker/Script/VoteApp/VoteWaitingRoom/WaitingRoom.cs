/*
 * Shows the participants of a vote waiting room as one row per user under panel, keeping
 * voteManagerData.participants and the rows in step. It also switches the buttons between the
 * organiser layout and the participant layout.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class WaitingRoom : MonoBehaviour
{
    
    public VoteManager_Data voteManagerData;

    private List<UserWaitingProp> userList = new List<UserWaitingProp>();

    public Transform panel;

    public GameObject prefabUserRoom;

    public GameObject btnCancel, btnStart, btnLeave;

    public FlexibleAnimationController animationControllerShow;
    public FlexibleAnimationController animationControllerHide;

    public void AddParticipant(VoteParticipant participant)
    {
        voteManagerData.participants.Add(participant);

        AddParticipantPrefab(participant.id, participant.name);
    }

    public void SetParticipants(List<VoteParticipant> participants)
    {
        // The passed list itself becomes the data list, so later Add and Remove calls here also
        // change the caller's list; all rows are rebuilt from it.
        voteManagerData.participants = participants;
        ClearListParticipantPrefab();
        foreach(VoteParticipant participant in participants)
        {
            AddParticipantPrefab(participant.id, participant.name);
        }
    }

    public void RemoveParticipant(int id)
    {
        // An unknown id leaves the data unchanged, and RemoveParticipantPrefab then finds no row.
        voteManagerData.participants.Remove(voteManagerData.participants.Find(x => x.id == id));

        RemoveParticipantPrefab(id);
    }

    public void AddParticipantPrefab(int idUser, string name)
    {
        GameObject userRoom = Instantiate(prefabUserRoom, transform);

        // Created under this object, then moved under panel while keeping its world position.
        userRoom.transform.SetParent(panel);

        UserWaitingProp userWaiting = userRoom.GetComponent<UserWaitingProp>();

        userWaiting.idUser = idUser;

        userWaiting.txtUserName.text = name;

        userList.Add(userWaiting);
    }

    public void RemoveParticipantPrefab(int idUser)
    {
        // With duplicate ids, only the first matching row is removed; a row that was already
        // destroyed fails the Unity null check and is skipped.
        UserWaitingProp userWaiting = userList.Find(x => x.idUser == idUser);

        if (userWaiting)
        {
            userList.Remove(userWaiting);

            Destroy(userWaiting.gameObject);
        }
    }

    public void ClearListParticipantPrefab()
    {
        foreach (UserWaitingProp userWaiting in userList)
        {
            Destroy(userWaiting.gameObject);
        }

        userList.Clear();
    }

    public void TurnOnButtonOrganisator()
    {
        btnLeave.SetActive(false);
        btnCancel.SetActive(true);
        btnStart.SetActive(true);
    }

    public void TurnOnButtonUser()
    {
        btnLeave.SetActive(true);
        btnCancel.SetActive(false);
        btnStart.SetActive(false);
    }
}
