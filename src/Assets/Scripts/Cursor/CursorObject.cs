/*
 * Shows this object's CursorType cursor while the pointer is over it and Default again on exit,
 * through the CursorManager held by the scene's GameManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorObject : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public CursorType cursorType;
    private GameManager gameManager;



    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    public void OnPointerEnter(PointerEventData pointerEventData)
    {
        // The list index is the value's position in the array returned by Enum.GetValues, which is
        // sorted by the underlying numbers.
        int currentIndex = System.Array.IndexOf(System.Enum.GetValues(cursorType.GetType()), cursorType);
        gameManager.cursorManager.SetCursor(currentIndex);
    }

    public void OnPointerExit(PointerEventData pointerEventData)
    {
        gameManager.cursorManager.SetCursor((int)CursorType.Default);
    }
}
