/*
 * Animated marker for one vote inside a VotePosition panel. It grows in when started and forwards
 * clicks on itself to the panel's HandleClick during voting. When the local vote moves, it plays a
 * shrink, move and grow sequence; when the panel is cleared, it shrinks and then destroys itself.
 * Every animation works by scaling the transform from a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class VoteToken : MonoBehaviour, IPointerClickHandler
{
    private VotePhase voteManager;
    /// <summary>
    /// Votes shown by this token; VotePosition adds one on spawn and AnimationsSequentially
    /// replaces index 0, so the list must not be empty when the token moves.
    /// </summary>
    public List<Vote> voteData = new List<Vote>();
    private VotePosition votePosition;
    public TextMeshProUGUI text;
    public AnimationCurve curveAppear;
    public AnimationCurve curveDisappear;
    private Coroutine animationCor;


    // Start is called before the first frame update
    void Start()
    {
        // Both lookups take the first matching object in the scene, not necessarily the panel that
        // spawned this token.
        voteManager = FindObjectOfType<VotePhase>();
        votePosition = FindObjectOfType<VotePosition>();
        StartCoroutine(Appear());
    }

    /// <summary>
    /// Clicks that land on the token reach this handler instead of the panel beneath, so they are
    /// passed on to keep the vote movable.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (voteManager.voteTime == VoteTime.VOTING)
            votePosition.HandleClick(eventData);
    }

    public void SetText(string value)
    {
        text.text = value;
    }

    public void LaunchAnimationAppear()
    {
        StartCoroutine(Appear());
    }

    public void LaunchAnimationDisappear()
    {
        StartCoroutine(Disappear());
    }

    public void LaunchAnimationDestroy()
    {
        StartCoroutine(Destroying());
    }

    public void LaunchBothAnimation(Vector2 localCursor, Vote myVote)
    {
        // Stops every coroutine running on this token, including nested appear or disappear steps;
        // this only happens once a sequence has already been started here.
        if (animationCor != null)
            StopAllCoroutines();

        animationCor = StartCoroutine(AnimationsSequentially(localCursor, myVote));
    }

    private IEnumerator Appear()
    {
        float duration = 0.5f;
        float startTime = Time.time;

        while (Time.time < startTime + duration)
        {
            float t = (Time.time - startTime) / duration;

            // The curve is sampled from 0 to 2 over half a second: at 0.25 s, t is 0.5 and the
            // curve is read at 1.
            transform.localScale = Vector3.one * curveAppear.Evaluate(t * 2);

            yield return null;
        }

        // The loop ends on time rather than on t, so the final scale is forced to exactly one.
        transform.localScale = Vector3.one;
    }

    private IEnumerator Disappear()
    {
        float duration = 0.1f;
        float startTime = Time.time;

        while (Time.time < startTime + duration)
        {
            float t = (Time.time - startTime) / duration;

            // The curve is sampled from 0 to 10 over 0.1 s: at 0.05 s, t is 0.5 and the curve is
            // read at 5.
            transform.localScale = Vector3.one * curveDisappear.Evaluate(t * 10);

            yield return null;
        }

        transform.localScale = Vector3.zero;
    }

    private IEnumerator AnimationsSequentially(Vector2 localCursor, Vote myVote)
    {
        // Waiting on each nested coroutine keeps the move hidden while the token is shrunk to
        // zero.
        yield return StartCoroutine(Disappear());

        GetComponent<RectTransform>().anchoredPosition = localCursor;
        voteData[0] = myVote;

        yield return StartCoroutine(Appear());
    }

    private IEnumerator Destroying()
    {
        yield return StartCoroutine(Disappear());

        Destroy(this.gameObject);
    }
}
