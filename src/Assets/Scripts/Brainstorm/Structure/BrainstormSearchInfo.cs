using UnityEngine;

/// <summary>
/// A brainstorm widget in the search index (a struct : an unknown id gives no object)
/// </summary>
public struct BrainstormSearchInfo
{
    public int brainstormId;
    public string brainstormName;
    public GameObject brainstormObject;
}
