using System.Collections.Generic;
using UnityEngine;

public class ShowMoreReaction : MonoBehaviour
{
    NoteReaction noteReaction;
    public List<GameObject> reactionsToShow = new List<GameObject>();
    
    /// <summary>
    /// Starts inactive; NoteReaction switches it on once reactions need collapsing.
    /// </summary>
    private void Awake()
    {
        noteReaction = GetComponentInParent<NoteReaction>();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reveals the queued reactions and moves them to the hide list, then swaps this button for the
    /// hide button.
    /// </summary>
    public void Show()
    {
        for(int i = 0; i < reactionsToShow.Count; i++) // reactionsToShow avec les réactions à montrer, extrait de noteReaction quand l'event du bouton est appelé
        {
            if (!reactionsToShow[i].activeInHierarchy)
            {
                reactionsToShow[i].SetActive(true);
                noteReaction.hideMoreReaction.reactionsToHide.Add(reactionsToShow[i]);
            }
        }
        reactionsToShow.Clear(); // on vide le tableau
        noteReaction.hideMoreReaction.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }
}
