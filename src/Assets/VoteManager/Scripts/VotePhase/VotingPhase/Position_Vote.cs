/*
 * On start, finds the scene's VotePhase and VotePanel by type, overwriting any references set in
 * the inspector. If several instances exist, it takes whichever one FindObjectOfType returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class Position_Vote : MonoBehaviour
{
    [Header("Manager")]
    public VotePhase voteManager;
    public VotePanel votePanel;
    public List<VoteToken> tokens = new List<VoteToken>();

    [Header("Object")]
    private GameObject voteToken;

    private void Start()
    {
        voteManager = FindObjectOfType<VotePhase>();
        votePanel = FindObjectOfType<VotePanel>();
    }
}
