/// <summary>
/// Status of a brainstorm, in the order of its id in the db (id - 1)
/// </summary>
public enum BrainstormStatus
{
    Wait,
    Started,
    Paused,
    Cancel
}
