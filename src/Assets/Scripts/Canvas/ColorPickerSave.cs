/*
 * Keeps a row of recently used colours in colorButtons, with the newest in the last slot, and
 * keeps each button's SelectClassicColor in step with its image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorPickerSave : MonoBehaviour
{
    public List<Image> colorButtons;
    /// <summary>
    /// Shifts every colour one slot to the left, dropping the first, then writes the new colour
    /// into the last slot. For example, A,B,C plus D becomes B,C,D.
    /// </summary>
    public void AddSaveColor(Color color)
    {
        // Si last color = send color, nothing
        if(colorButtons[colorButtons.Count - 1].color == color)
            return;
        
        int i = 0;
        foreach(Image img in colorButtons)
        {
            if(i < colorButtons.Count - 1)
            {
                int k = i + 1;
                img.color = colorButtons[k].color;
                img.GetComponent<SelectClassicColor>().color = colorButtons[k].color;
                i++;
            }
        }
        colorButtons[colorButtons.Count - 1].color = color;
        colorButtons[colorButtons.Count - 1].GetComponent<SelectClassicColor>().color = color;
    }
}
