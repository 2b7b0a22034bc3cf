/*
 * One clickable option of a choice vote. Clicks are forwarded to the VoteOneChoice on its parent,
 * which decides selection. The option stores its vote count and animates the displayed number
 * counting up to it. A border animation is done by easing the Image's pixelsPerUnitMultiplier
 * toward a target.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VoteChoice : MonoBehaviour, IPointerClickHandler
{
    public bool clicked = false;

    public TextMeshProUGUI nbVoteTxt;

    private int nbVote = 0;
    private Coroutine cor;

    public RectTransform rtParent;
    public RectTransform rt;

    public FlexibleAnimationController animationController;

    private void Start()
    {
        // Sizes the option to half the parent's width and height, so four options fill a 2×2 grid.
        rt.sizeDelta = new Vector2(rtParent.rect.width / 2, rtParent.rect.height / 2);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The parent must carry a VoteOneChoice or subclass, which keeps the selection rules and
        // the mapping from option to index.
        transform.parent.GetComponent<VoteOneChoice>().HandleClick(eventData, gameObject);
    }

    public void UpdTxt()
    {
        StartCoroutine(ChangeText());
    }

    IEnumerator ChangeText()
    {
        nbVoteTxt.transform.localScale = Vector3.one;

        // Counts from 0 up to nbVote inclusive, 0.05 s per step. The text scale grows by 0.1 per
        // step and caps at 2 from the tenth step, so 5 votes take six steps and end at scale 1.5.
        for (int i = 0; i < nbVote + 1; i++)
        {
            nbVoteTxt.transform.localScale = Vector3.one * Mathf.Min(2f, 1f + 0.1f * i);
            nbVoteTxt.text = i.ToString();
            yield return new WaitForSeconds(0.05f);
        }
    }

    public int GetNbVote()
    {
        return nbVote;
    }

    public void SetNbVote(int nbVote)
    {
        this.nbVote = nbVote;
    }

    public void ManageBorder(int finalSize)
    {
        // Stopping the running animation first keeps two coroutines from easing the same value
        // toward different targets.
        if (cor != null) StopCoroutine(cor);
        cor = StartCoroutine(ChangeBorderSize(finalSize));
    }

    IEnumerator ChangeBorderSize(int finalSize)
    {
        Image img = GetComponent<Image>();
        float timeLerp;

        // Growing the value eases at 5% per frame and shrinking at 10%, so the two directions run
        // at different speeds.
        if (finalSize > img.pixelsPerUnitMultiplier)
            timeLerp = 0.05f;
        else
            timeLerp = 0.1f;

        while (Mathf.Abs(img.pixelsPerUnitMultiplier - finalSize) > 0.01f)
        {
            img.pixelsPerUnitMultiplier = Mathf.Lerp(img.pixelsPerUnitMultiplier, finalSize, timeLerp);
            yield return null;
        }

        // The loop stops within 0.01 of the target, so the exact value is set at the end.
        img.pixelsPerUnitMultiplier = finalSize;
    }
}
