/*
 * Gathers references to the vote components, the shared vote data, the network client and the
 * camera, so other vote scripts can reach them through one object. Reset rewinds the listed panel
 * and button animation controllers, and SetStatePlayerMovement turns camera interaction on or off
 * from a string flag.
 */
using UnityEngine;

public class VoteManager : MonoBehaviour
{
    public VotePhase votePhase;
    public VoteManager_Data voteManagerData;
    public VoteTool voteTool;

    public SubjectSelector subjectSelector;
    public ModelPicker modelPicker;
    public WaitingRoom waitingRoom;
    public VotePanel votePanel;
    public VoteViewerCollector voteViewerCollector;

    public WS_Client wsClient;
    public GameManager gameManager;
    public FlexibleAnimationController animationControllerBackground;
    public CameraController cameraController;

    /// <summary>
    /// Only rewinds the animation controllers named here; vote data and spawned objects are left as
    /// they are.
    /// </summary>
    public void Reset()
    {
        modelPicker.animationController.Reset();
        waitingRoom.animationControllerHide.Reset();
        waitingRoom.animationControllerShow.Reset();
        votePanel.animationController.Reset();
        votePhase.buttonManager.animationControllerVoting.Reset();
        votePhase.buttonManager.animationControllerSendComment.Reset();
        votePhase.buttonManager.animationControllerAskComment.Reset();
        votePhase.buttonManager.animationControllerShowComment.Reset();
        votePhase.buttonManager.animationControllerResult.Reset();
        votePhase.buttonManager.animationControllerEnd.Reset();
    }

    /// <summary>
    /// Passed as the callback of the background animation in VotePanel.CloseVote, so it receives
    /// its state as a string.
    /// </summary>
    public void SetStatePlayerMovement(string value)
    {
        Debug.Log("SetStatePlayerMovement: " + value);
        // Only the exact string "True" disables interaction; any other value, including "true",
        // enables it.
        cameraController.SetAllInteraction(value != "True");
    }
}
