/*
 * Queues anonymous notes that arrive as JSON and drives a banner that widens to announce them and
 * narrows back. SetNotification parses and queues a note, copies the count from
 * NotificationManager and, when no announcement is open, sets the text and widens the banner from
 * 100 to 500. ChangeNotification animates the width, and after an opening it waits 5 seconds and
 * starts the narrowing. When the narrowing ends with the queue empty, it hides the object.
 * canClose is shared by all three methods and marks an opened banner still waiting to close, while
 * ShowAnonymousPanel hands the oldest queued note to OrganisatorManager.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System.Collections;

public class NotificationObject : MonoBehaviour
{
    GameManager gameManager;
    OrganisatorManager organisatorManager;
    public RectTransform notifBkgd;
    public AnimationCurve openCurve;
    public TextMeshProUGUI notifNumber;
    public TextMeshProUGUI notifText;

    /// <summary>
    /// Notes waiting for the organisator, oldest at index 0, which is the one ShowAnonymousPanel
    /// passes on.
    /// </summary>
    public List<NewNoteProperties> waitingAnonymousNote = new List<NewNoteProperties>();
    /// <summary>
    /// Gates ShowAnonymousPanel so a note is handed over only once the confirm canvas has been
    /// closed.
    /// </summary>
    public bool nextAnonymous = true;

    private bool canClose;

    public void SetNotification(string notificationValue)
    {
        NewNoteProperties notificationReceived = JsonUtility.FromJson<NewNoteProperties>(notificationValue);
        waitingAnonymousNote.Add(notificationReceived);
        if (!gameManager)
        {
            gameManager = FindObjectOfType<GameManager>();
        }

        notifNumber.transform.parent.gameObject.SetActive(true);
        // The shown number comes from NotificationManager's counter, not from this list's count.
        notifNumber.text = NotificationManager.Instance.notificationNumber.ToString();
        if (!canClose)
        {
            notifText.text = "new anonymous note";
            canClose = true;
            // Widens only from the exact closed width of 100, so a note that arrives mid-animation
            // starts no second coroutine.
            if (notifBkgd.sizeDelta.x == 100) StartCoroutine(ChangeNotification(500));
        }
    }

    public IEnumerator ChangeNotification(float targetLength)
    {

        float duration = 0.5f;
        float startTime = Time.time;

        Vector2 initialSizeBkgd = notifBkgd.sizeDelta;

        float targetSize = targetLength;

        while (Time.time < startTime + duration)
        {
            // Normalised time from 0 to 1 over the 0.5 seconds; for example 0.25 s after the start
            // gives t = 0.5, which the curve then reshapes.
            float t = (Time.time - startTime) / duration;
            float curveValue = openCurve.Evaluate(t);

            float newSizeX = Mathf.Lerp(initialSizeBkgd.x, targetSize, curveValue);
            notifBkgd.sizeDelta = new Vector2(newSizeX, initialSizeBkgd.y);
            yield return null;
        }

        // The loop exits before t reaches 1, so the width is snapped to the exact target; the ==
        // 100 checks depend on it.
        notifBkgd.sizeDelta = new Vector2(targetSize, initialSizeBkgd.y);

        if (canClose)
        {
            yield return new WaitForSeconds(5);
            StartCoroutine(ChangeNotification(100));
            // The nested coroutine runs to its first yield before this line, so the flag is
            // already false when the narrowing finishes and takes the hide branch.
            canClose = false;
        }
        else
        {
            if (waitingAnonymousNote.Count == 0) this.gameObject.SetActive(false);
        }
    }

    public void ShowAnonymousPanel() // Fonction appeler du côté organisateur lorsqu'il reçoit une note anonyme
    {
        if (waitingAnonymousNote.Count > 0)
        {
            if (!organisatorManager)
            {
                organisatorManager = FindObjectOfType<OrganisatorManager>();
            }

            // A closed confirm canvas means the previous note was dealt with, so the next one may
            // be shown.
            if (!organisatorManager.confirmAnonymousCanvas.activeSelf)
            {
                nextAnonymous = true;
            }

            if (nextAnonymous)
            {
                notifNumber.transform.parent.gameObject.SetActive(true);
                notifNumber.text = NotificationManager.Instance.notificationNumber.ToString();
                nextAnonymous = false;

                organisatorManager.SetAnonymousCanvas(waitingAnonymousNote[0]);
            }
        }
        else
        {
            // With nothing queued, the banner opens the same way to say so, and it closes after 5
            // seconds.
            notifText.text = "no more anonymous note";
            canClose = true;
            if (notifBkgd.sizeDelta.x == 100) StartCoroutine(ChangeNotification(500));
        }
    }
}
