/*
 * Declares a MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Scripting.APIUpdating;

public class PlayerSelectionArea : MonoBehaviour
{
}
