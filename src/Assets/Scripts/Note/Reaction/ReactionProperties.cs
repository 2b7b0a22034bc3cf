/*
 * Serializable record of one reaction: its index and the ids of the users who chose it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ReactionProperties
{
    public List<string> usersId = new List<string>();
    public int reactionIndex = 0;
}
