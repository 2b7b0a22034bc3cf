/*
 * A drag-to-vote card showing a subject. While dragged it slides horizontally, clamped to ±250,
 * and tilts with the pointer. On release, if it moved more than 100 units from where the drag
 * began, it slides away toward the side it was pushed and fades out. When the fade ends it calls
 * ValidVote on the parent VoteBool, passing true for a right swipe. Otherwise it snaps back to
 * where it was.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoolVoteBehavior : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Header("Movement")]
    public RectTransform rectTransform;
    private Vector2 originalPosition;
    private Quaternion originalRotation;
    public float rotationMultiplier = 0.1f;
    private Coroutine disappearCoroutine;

    [Header("Manager")]
    private VoteBool voteBool;

    [Header("Subject")]
    public TextMeshProUGUI subjectTxt;

    void Start()
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        // Record the resting pose so the card can be restored if the first drag ends short of the
        // threshold.
        originalPosition = rectTransform.anchoredPosition;
        originalRotation = rectTransform.rotation;

        // The card must sit under a VoteBool in the hierarchy, because Disappear reports the
        // result through this reference.
        voteBool = GetComponentInParent<VoteBool>();
    }

    public void SetSubjectText(string subject)
    {
        subjectTxt.text = subject;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Re-capture the pose at each drag start, because OnDrag offsets from this point and
        // OnEndDrag measures the swipe distance from it.
        originalPosition = rectTransform.anchoredPosition;
        originalRotation = rectTransform.rotation;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 currentPointerPosition = eventData.position;
        // The offset comes from the total pointer travel since the press, not the per-frame delta,
        // so the position is always original plus offset.
        Vector2 offset = currentPointerPosition - eventData.pressPosition;

        // Calculer la nouvelle position en tenant compte de l'offset initial
        rectTransform.anchoredPosition = new Vector2(
            Mathf.Clamp(originalPosition.x + offset.x,-250, 250),
            0
        );

        // Tilt only while inside the clamp range. At ±250 the card keeps the last tilt instead of
        // following the pointer further. For example, a 100-unit pointer move gives -100 × 0.1 =
        // -10 degrees.
        if(rectTransform.anchoredPosition.x != -250 && rectTransform.anchoredPosition.x != 250)
        {
            // Appliquer une rotation en fonction du mouvement horizontal
            float rotationAmount = -offset.x * rotationMultiplier;
            rectTransform.rotation = Quaternion.Euler(0, 0, rotationAmount);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Once a card has started leaving, the coroutine reference is never cleared, so later
        // drags on this card cannot trigger a second vote.
        if (disappearCoroutine != null) return;

        if (Vector2.Distance(originalPosition, rectTransform.anchoredPosition) > 100)
        {
            // Direction is taken relative to the drag start, so a card released 120 units to the
            // right of it votes true.
            disappearCoroutine = StartCoroutine(Disappear(originalPosition.x < rectTransform.anchoredPosition.x));
        }
        else
        {
            // Réinitialiser la position et la rotation à leur état initial
            rectTransform.anchoredPosition = originalPosition;
            rectTransform.rotation = originalRotation;
        }
    }

    private IEnumerator Disappear(bool goRight)
    {
        Vector2 finalPosition;

        if (goRight)
        {
            // ±2000 is only a lerp target far off screen. The loop below ends on transparency, not
            // on reaching this point.
            finalPosition = new Vector2(2000, 0);
        }
        else
        {
            finalPosition = new Vector2(-2000, 0);
        }

        Image image = GetComponent<Image>(); // The Panel must have the VoteBehavior script and a Image script

        // Each 0.01 s step removes 0.08 alpha from the image and the text and moves 2% of the
        // remaining distance. Starting from alpha 1, the card is gone after 13 steps.
        while (image.color.a > 0)
        {
            rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, finalPosition, 0.02f);
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - 0.08f);
            subjectTxt.color = new Color(subjectTxt.color.r, subjectTxt.color.g, subjectTxt.color.b, subjectTxt.color.a - 0.08f);
            yield return new WaitForSeconds(0.01f);
        }

        // The vote is reported only after the fade completes, so the swipe animation always plays
        // before the panel validates.
        voteBool.ValidVote(goRight);
    }
}
