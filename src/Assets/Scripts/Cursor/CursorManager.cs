/*
 * Sets the system cursor from parallel texture and hotspot lists indexed by CursorType value,
 * starting with Default; both lists need an entry at every index used.
 */
using System.Collections.Generic;
using UnityEngine;

public class CursorManager : MonoBehaviour
{
    public List<Texture2D> cursorTextures;
    public List<Vector2> hotSpot;

    private void Start()
    {
        Cursor.SetCursor(cursorTextures[(int)CursorType.Default], hotSpot[(int)CursorType.Default], CursorMode.Auto);
    }

    public void SetCursor(int index)
    {
        Cursor.SetCursor(cursorTextures[index], hotSpot[index], CursorMode.Auto);
    }
}
