/*
 * Tweens a UI element between start values (state false) and end values (state true). A progress
 * value from 0 to 1, shaped by a curve, drives anchored position, size and CanvasGroup alpha.
 * SetAnimationState runs a coroutine that moves progress towards the target at one full run per
 * duration. At the end it snaps progress and calls the optional callback with "True" or "False".
 * On an inactive object the end is applied at once. Only the enabled axes are written.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// UI tween between start values (state false) and end values (state true) : position, size and alpha
/// </summary>
public class FlexibleAnimationController : MonoBehaviour
{
    [Header("Animation")]
    [SerializeField] private float duration = 0.3f;
    [SerializeField] private AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField] private bool state;
    [SerializeField] private bool reversing = true;

    [Header("Position")]
    public bool animateOnPosX;
    public bool animateOnPosY;
    [SerializeField] private float startPosX, endPosX, startPosY, endPosY;

    [Header("Size")]
    public bool animateOnWidth;
    public bool animateOnHeight;
    public float startWidth, endWidth, startHeight, endHeight;

    [Header("Alpha")]
    public bool animateOnAlpha;
    [SerializeField] private float startAlpha, endAlpha = 1;

    private float progress;
    private Coroutine animation;
    private Action<string> onAnimationDone;

    private void Awake()
    {
        // Progress starts at the serialized state's end so the first tween departs from the right
        // side; nothing is applied yet.
        progress = state ? 1 : 0;
    }

    #region STATE
    public void SetAnimationState(bool newState)
    {
        SetAnimationState(newState, null);
    }

    /// <summary>
    /// Play towards the state, the callback gets "True" or "False" when it is reached
    /// </summary>
    public void SetAnimationState(bool newState, Action<string> onDone)
    {
        state = newState;
        // The previous callback is replaced before its coroutine is stopped, so an interrupted run
        // never reports.
        onAnimationDone = onDone;
        if (animation != null) StopCoroutine(animation);
        // Without reversing, every run restarts from the opposite end, so a tween stopped halfway
        // jumps back before replaying.
        if (!reversing) progress = state ? 0 : 1;

        if (gameObject.activeInHierarchy) animation = StartCoroutine(Play());
        else EndAnimation();
    }

    public bool GetAnimationState()
    {
        return state;
    }

    public bool IsPlaying()
    {
        return animation != null;
    }

    /// <summary>
    /// Stops without calling the callback and puts the element back on its start values.
    /// </summary>
    public void Reset()
    {
        if (animation != null) StopCoroutine(animation);
        animation = null;
        state = false;
        SetProgress(0);
    }
    #endregion

    #region VALUES
    public void SetProgress(float value)
    {
        progress = Mathf.Clamp01(value);
        Apply();
    }

    public void SetReversing(bool value) => reversing = value;
    public void SetStartPosX(float value) => startPosX = value;
    public void SetEndPosX(float value) => endPosX = value;
    public void SetStartPosY(float value) => startPosY = value;
    public void SetEndPosY(float value) => endPosY = value;
    public void SetStartAlpha(float value) => startAlpha = value;
    public void SetEndAlpha(float value) => endAlpha = value;
    #endregion

    private IEnumerator Play()
    {
        // At least one frame : the first step runs inside StartCoroutine, before the coroutine is kept
        float target = state ? 1 : 0;
        do
        {
            // With duration 0.3 at 60 fps each step is about 0.0167 / 0.3 ≈ 0.056, so a full run
            // takes roughly 18 frames.
            progress = Mathf.MoveTowards(progress, target, Time.deltaTime / duration);
            Apply();
            yield return null;
        }
        while (!Mathf.Approximately(progress, target));
        EndAnimation();
    }

    private void EndAnimation()
    {
        animation = null;
        // SetProgress clamps the result to exactly 0 or 1, removing what Approximately tolerated.
        SetProgress(state ? 1 : 0);
        onAnimationDone?.Invoke(state ? "True" : "False");
    }

    private void Apply()
    {
        // Mathf.Lerp clamps t, so a curve overshooting 0..1 cannot push values past the start or
        // end values.
        float t = curve.Evaluate(progress);
        RectTransform rectTransform = GetComponent<RectTransform>();
        if (rectTransform)
        {
            Vector2 position = rectTransform.anchoredPosition;
            if (animateOnPosX) position.x = Mathf.Lerp(startPosX, endPosX, t);
            if (animateOnPosY) position.y = Mathf.Lerp(startPosY, endPosY, t);
            rectTransform.anchoredPosition = position;

            Vector2 size = rectTransform.sizeDelta;
            if (animateOnWidth) size.x = Mathf.Lerp(startWidth, endWidth, t);
            if (animateOnHeight) size.y = Mathf.Lerp(startHeight, endHeight, t);
            rectTransform.sizeDelta = size;
        }
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (animateOnAlpha && canvasGroup) canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
    }
}
