/*
 * Reports whether a screen position lands on UI by asking each GraphicRaycaster in the scene to
 * raycast a pointer event built at that position. It returns true on the first raycaster that gets
 * a hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class MultiRaycasterCheck : MonoBehaviour
{
    List<GraphicRaycaster> raycasters;
    EventSystem eventSystem;

    void Awake()
    {
        raycasters = new List<GraphicRaycaster>(FindObjectsOfType<GraphicRaycaster>());
        eventSystem = EventSystem.current;
    }

    public bool IsPointerOverAnyUI(Vector2 screenPosition)
    {
        // The list is rebuilt on each call, so canvases created after Awake are also checked.
        raycasters = new List<GraphicRaycaster>(FindObjectsOfType<GraphicRaycaster>());
        PointerEventData pointerData = new PointerEventData(eventSystem)
        {
            position = screenPosition
        };

        foreach (var raycaster in raycasters)
        {
            // Each raycaster gets a fresh results list, so hits from one raycaster are not carried
            // into the check for the next.
            List<RaycastResult> results = new List<RaycastResult>();
            raycaster.Raycast(pointerData, results);

            if (results.Count > 0)
                return true;
        }
        return false;
    }
}
