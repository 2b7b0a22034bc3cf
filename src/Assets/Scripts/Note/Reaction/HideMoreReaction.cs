/*
 * Collapses extra reactions on a note. Hide deactivates each listed reaction that is active in the
 * hierarchy, hands it to the parent NoteReaction's show-more control, clears the list, then shows
 * that control and hides itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class HideMoreReaction : MonoBehaviour
{
    private NoteReaction noteReaction;
    public List<GameObject> reactionsToHide = new List<GameObject>();

    private void Awake()
    {
        noteReaction = GetComponentInParent<NoteReaction>();
        // Starts hidden until something activates it.
        gameObject.SetActive(false);
    }

    public void Hide()
    {
        for (int i = 0; i < reactionsToHide.Count; i++)
        {
            if (reactionsToHide[i].activeInHierarchy)
            {
                reactionsToHide[i].SetActive(false);
                noteReaction.showMoreReaction.reactionsToShow.Add(reactionsToHide[i]);
            }
        }
        reactionsToHide.Clear();

        noteReaction.showMoreReaction.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
