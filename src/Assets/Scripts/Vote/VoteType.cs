/// <summary>
/// One subject after the other, or all the subjects at once (order of the type dropdown)
/// </summary>
public enum VoteType
{
    OBO,
    ALL
}
