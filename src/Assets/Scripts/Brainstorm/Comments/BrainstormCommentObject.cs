/*
 * Holds one comment's data and the widgets of its two layouts: a classic comment and an answer
 * that shows the quoted text. It also holds the anchor for its menu.
 */
using TMPro;
using UnityEngine;

public class BrainstormCommentObject : MonoBehaviour
{
    public BrainstormCommentProperties properties = new BrainstormCommentProperties();
    public BrainstormCommentReaction commentReaction;

    [Header("Classic Comment")]
    public GameObject classicComment;
    public TextMeshProUGUI classicCommentText;
    public TextMeshProUGUI classicName;

    [Header("Answer Comment")]
    public GameObject answerComment;
    public TextMeshProUGUI answerCommentText;
    public TextMeshProUGUI textToAnswer;
    public TextMeshProUGUI answerName;

    public Transform menuAnchor;
}
