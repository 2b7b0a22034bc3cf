/*
 * Handles the organiser's decision on the anonymous note shown in the panel. Accepting hands the
 * note to NewNoteSystemManager to set, create, reset and broadcast as "new note". Both choices
 * then hide the panel, remove the note from the notification queue, lower the notification count
 * and ask for the next anonymous note.
 */
using UnityEngine;

/// <summary>
/// The organisator accepts (the note is published) or refuses an anonymous note, then the next one is shown
/// </summary>
public class AnonymousManager : MonoBehaviour
{
    public NewNoteProperties actualNoteInPanel;
    [SerializeField] private NewNoteSystemManager newNoteSystemManager;

    public void AcceptAnonymousNote()
    {
        newNoteSystemManager.SetNewNoteProperties(actualNoteInPanel, true);
        newNoteSystemManager.CreateNote(true);
        newNoteSystemManager.ResetNote(true);
        newNoteSystemManager.SendNote("new note", JsonUtility.ToJson(actualNoteInPanel));

        NextAnonymousNote();
    }

    public void RefuseAnonymousNote()
    {
        NextAnonymousNote();
    }

    private void NextAnonymousNote()
    {
        gameObject.SetActive(false);

        NotificationObject notification = FindFirstObjectByType<NotificationObject>();
        notification.waitingAnonymousNote.Remove(actualNoteInPanel);
        NotificationManager.Instance.notificationNumber--;
        notification.nextAnonymous = true;
        notification.ShowAnonymousPanel();
    }
}
