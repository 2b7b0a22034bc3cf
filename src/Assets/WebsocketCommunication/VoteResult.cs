/*
 * Holds a vote result enum whose only value is UNDEFINED.
 */
namespace EnumCollection
{
    public enum VoteResult
    {
        UNDEFINED
    }
}
