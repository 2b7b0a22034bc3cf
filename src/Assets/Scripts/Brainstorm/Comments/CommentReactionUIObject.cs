/*
 * Data for one reaction badge: its entry and the image showing its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommentReactionUIObject : MonoBehaviour
{
    public ReactionProperties reactionProperties;
    public Image reactionImage;
}
