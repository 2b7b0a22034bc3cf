/*
 * Serializable record of one undo/redo step: action name, object and note properties.
 */
using UnityEngine;
[System.Serializable]
public class UndoRedoProperties
{
    public string action;
    public GameObject gameObject;
    public NewNoteProperties noteProperties;
}
