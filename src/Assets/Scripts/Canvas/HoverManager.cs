/*
 * Turns hover on or off for every HoverProperties in its list at once, so one pointer event can
 * recolour several parts of a control.
 */
using System.Collections.Generic;
using UnityEngine;

public class HoverManager : MonoBehaviour
{
    public List<HoverProperties> hoverProperties = new List<HoverProperties>();

    public void ApplyHoverEffect(bool isHover){
        foreach(HoverProperties properties in hoverProperties)
        {
            properties.ChangeHoverColor(isHover);
        }
    }
}
