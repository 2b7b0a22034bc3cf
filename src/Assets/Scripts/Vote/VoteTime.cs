/// <summary>
/// Phase of the vote on the client
/// </summary>
public enum VoteTime
{
    CLOSE,
    WAIT_ROOM,
    VOTING,
    RESULT,
    END
}
