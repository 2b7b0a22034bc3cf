/*
 * Serializable state of one note: id, position, colors as strings, text, creator, shape, flags and
 * parent id. Reactions are carried as a JSON string; Newtonsoft skips the object copy.
 */
using UnityEngine;

[System.Serializable]
public class NewNoteProperties
{
    public string id;
    public Vector3 position;

    public string color;
    public string text;
    public string textColor;

    public string creatorName;
    public string creatorNameColor;

    public int shapeIndex;

    public bool isPicked;
    public bool isAnonymous;

    public string parentId;

    public string reactionListWrapperJson;

    [Newtonsoft.Json.JsonIgnore]
    public ReactionWrapper reactionListWrapper = new ReactionWrapper();

    public bool isVisible = true;
}
