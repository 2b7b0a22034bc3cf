using UnityEngine;

public class NotificationVote : MonoBehaviour
{
    public VoteManager voteManager;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void JoiningVote()
    {
        gameObject.SetActive(false);

        // The reset runs first so that joining starts from a cleared manager.
        voteManager.Reset();
        voteManager.votePhase.JoinVote();
    }
}
