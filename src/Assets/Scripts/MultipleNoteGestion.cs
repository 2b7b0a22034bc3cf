/*
 * Holds the shared group state, a parent position and a list of note ids, which the selection
 * manager clears on reset.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MultipleNoteParentProperties
{
    public Vector3 parentPos;
    public List<string> notesId;
}

public class MultipleNoteGestion : MonoBehaviour
{
    public MultipleNoteParentProperties parentProperties;
}
