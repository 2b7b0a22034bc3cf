/*
 * Recolours this object's TextMeshProUGUI or Image on hover. While hovered it uses hoverLightColor
 * in mode 0 or hoverDarkColor otherwise. Otherwise it falls back to the LightDarkObject's own
 * light or dark colour. Object types other than Text and Image are left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HoverProperties : MonoBehaviour
{
    public Color hoverLightColor;
    public Color hoverDarkColor;
    public LightDarkObject lightDarkObject;

    public void ChangeHoverColor(bool isHover){
        switch(lightDarkObject.GetObjectType())
        {
            case LightDarkObject.Type.Text:
                gameObject.GetComponent<TextMeshProUGUI>().color = isHover ? lightDarkObject.GetCurrentMode() == 0 ? hoverLightColor : hoverDarkColor : lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetLightColor() : lightDarkObject.GetDarkColor();
                break;
            case LightDarkObject.Type.Image:
                gameObject.GetComponent<Image>().color = isHover ? lightDarkObject.GetCurrentMode() == 0 ? hoverLightColor : hoverDarkColor : lightDarkObject.GetCurrentMode() == 0 ? lightDarkObject.GetLightColor() : lightDarkObject.GetDarkColor();
                break;
        }
    }
}
