using UnityEngine;

/// <summary>
/// A role in a brainstorm and what it allows
/// </summary>
[CreateAssetMenu(fileName = "BrainstormActions", menuName = "Brainstorm/Role")]
public class BrainstormActions : ScriptableObject
{
    public bool vote;
    public bool selections;
    public bool move;
    public bool modification;
    public bool delete;
    public bool sectionInteraction;
    public bool createSection;
}
