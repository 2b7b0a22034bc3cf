/*
 * Holds inspector-set note references, a count limited to 0 to 100 and a time limited to 0.1 to 1.
 */
using UnityEngine;


public class Bully : MonoBehaviour
{
    [SerializeField] private NewNoteSystemManager newNoteSystemManager;
    [SerializeField] private GameObject actualNote;
    [SerializeField] private NoteGestion noteGestion;

    [Range(0,100)] public int nbBully;
    [Range(0.1f,1)] public float time;
}
