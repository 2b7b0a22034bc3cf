/// <summary>
/// Model of a vote (an int on the wire)
/// </summary>
public enum VoteModelType
{
    KANO,
    SWOT,
    POID_TOP,
    YN
}
