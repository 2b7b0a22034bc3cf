/*
 * Start/cancel control for the vote. ChangeMode sets the button label and title. OnClick in Start
 * mode locks the camera, resets the VoteManager, opens the subject selector and toggles the panel;
 * in Cancel mode it asks VotePhase to cancel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VoteTool : MonoBehaviour
{
    public Button startCancelBtn;
    public Button openVoteToolBtn;
    public GameObject menuDesactiveButton;
    public TextMeshProUGUI titleVote;
    public VoteManager voteManager;
    public FlexibleAnimationController animationController;
    public CameraController cameraController;

    /// <summary>
    /// Starts false, so the first toggle shows the panel and the next one hides it.
    /// </summary>
    private bool isVisible = false;
    public Mode mode = Mode.Start;

    public enum Mode
    {
        Start,
        Cancel
    }

    public void SetVisibleVoteTool(bool state)
    {
        gameObject.SetActive(state);
    }

    public void ToggleVisibleVoteTool()
    {
        isVisible = !isVisible;
        animationController.SetAnimationState(isVisible);
        menuDesactiveButton.SetActive(isVisible);
    }

    public void SetInteractableOpenVoteToolButton(bool state)
    {
        openVoteToolBtn.interactable = state;
    }

    public void ChangeMode(Mode a_mode, string a_title)
    {
        mode = a_mode;
        // The label comes from the enum name, giving "Start Vote" or "Cancel Vote", so renaming a
        // Mode member changes the visible text.
        startCancelBtn.GetComponentInChildren<TextMeshProUGUI>().text = mode.ToString() + " Vote";
        titleVote.text = a_title;
    }

    public void OnClick()
    {
        if (mode == Mode.Start)
        {
            cameraController.SetCanInteract(false);
            voteManager.Reset();
            voteManager.subjectSelector.ToggleSelectSubject(true);
            ToggleVisibleVoteTool();
        }
        else if (mode == Mode.Cancel)
        {
            voteManager.votePhase.CancelVote();
        }
    }
}
