/*
 * Serializable container that holds a list of ReactionProperties as one object.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ReactionWrapper
{
    public List<ReactionProperties> reactionList = new List<ReactionProperties>();
}
