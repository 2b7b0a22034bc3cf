/*
 * Click target inside a vote container that starts a new vote for it through the shared
 * VoteManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VoteViewerNewVote : MonoBehaviour, IPointerClickHandler
{
    private VoteManager voteManager;
    private VoteViewerManager voteViewerManager;

    public void SetVoteManager(VoteManager a_voteManager)
    {
        voteManager = a_voteManager;
    }

    public void SetVoteViewerManager(VoteViewerManager a_voteViewerManager)
    {
        voteViewerManager = a_voteViewerManager;
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        #region Validation
        // Ignored for users whose role forbids voting, or while the vote tool is in Cancel mode.
        if (!voteManager.gameManager.userRole.vote) return;
        if(voteManager.voteTool.mode == VoteTool.Mode.Cancel) return;
        #endregion

        voteManager.Reset();

        // The new vote inherits the container's subjects; the container id is stored after the
        // model picker opens.
        voteManager.voteManagerData.SetSubject(voteViewerManager.subjects);

        voteManager.votePhase.ShowModelPicker();

        //Keep the id in case the user disconnect
        voteManager.voteManagerData.SetIdVoteViewer(voteViewerManager.id);
    }
}
