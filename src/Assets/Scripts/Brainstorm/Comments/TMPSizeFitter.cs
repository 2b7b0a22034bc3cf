using UnityEngine;

namespace tools
{
    /// <summary>
    /// The comment's height follows its text (the answer text for an answer)
    /// </summary>
    public class TMPSizeFitter : MonoBehaviour
    {
        public bool isAnswer;
        [SerializeField] private float padding = 40;

        private void Update()
        {
            BrainstormCommentObject comment = GetComponent<BrainstormCommentObject>();
            RectTransform rectTransform = GetComponent<RectTransform>();
            float textHeight = isAnswer ? comment.answerCommentText.preferredHeight + comment.textToAnswer.preferredHeight : comment.classicCommentText.preferredHeight;
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, textHeight + padding);
        }
    }
}
