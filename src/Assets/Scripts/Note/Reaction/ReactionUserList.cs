/*
 * Fills a panel with one row per user id for a reaction, shows that reaction's sprite, and clears
 * the rows again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReactionUserList : MonoBehaviour
{
    [SerializeField] GameObject userPrefab;
    [SerializeField] TextMeshProUGUI emojiText;
    [SerializeField] SpriteRenderer emojiSprite;
    [SerializeField] NewNoteSystemManager newNoteSystemManager;

    public void AddReactionUserList(List<string> usersId, int reactionIndex)
    {
        // reactionIndex must be a valid index into noteReactions.
        emojiSprite.sprite = newNoteSystemManager.noteReactions[reactionIndex];

        for (int i = 0; i < usersId.Count; i++) 
        {
            GameObject user = Instantiate(userPrefab, this.transform);
            user.GetComponentInChildren<TextMeshProUGUI>().text = usersId[i];
        }
    }

    public void RemoveReactionUserList()
    {
        // Destroy takes effect at the end of the frame, so children can be destroyed while this
        // loop walks them.
        foreach (Transform child in this.transform)
        {
            Destroy(child.GetComponent<HorizontalLayoutGroup>());
            Destroy(child.gameObject);
        }
    }
}
