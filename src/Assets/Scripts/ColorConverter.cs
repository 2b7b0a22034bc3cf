using UnityEngine;

/// <summary>
/// Conversions between Unity colours and hex strings, and picks text and name colours that contrast
/// with a note's colour.
/// </summary>
public class ColorConverter : MonoBehaviour
{
    /// <summary>
    /// Convert a unity color into a string type hex color
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public string ColorToString(Color color)
    {
        // The implicit conversion to Color32 clamps each channel to one byte, and "X2" pads it to
        // two uppercase digits, so the result is always "#RRGGBBAA". For example, (1, 0, 0, 1)
        // becomes "#FF0000FF".
        Color32 col = color;
        string hex = "#" + col.r.ToString("X2") + col.g.ToString("X2") + col.b.ToString("X2") + col.a.ToString("X2");
        return hex;
    }

    /// <summary>
    /// convert a string type hex color into a unity Color (RGBA)
    /// </summary>
    /// <param name="hex"></param>
    /// <returns></returns>
    public Color StringToColor(string hex)
    {
        Color col;
        // This accepts the ColorUtility formats, including the "#RRGGBBAA" strings that
        // ColorToString produces.
        ColorUtility.TryParseHtmlString(hex, out col);
        return col;
    }

    /// <summary>
    /// change text color if color of note is too white or too black
    /// </summary>
    /// <param name="noteColorSend"> the color of the note </param>
    /// <returns> white text color if the note is too black or vice et versa</returns>
    public Color ChangeTextColor(Color noteColorSend)
    {
        // Alpha is ignored and the three channels are weighted equally. For example, (1, 1, 0)
        // averages 0.667 and gets black text; an average of exactly 0.5 gets white.
        float averageColor = (noteColorSend.r + noteColorSend.g + noteColorSend.b) / 3;

        Color textColor = averageColor > 0.5f ? Color.black : Color.white;

        return textColor;
    }

    /// <summary>
    /// change name color if color of note is too white or too black
    /// </summary>
    /// <param name="noteColorSend"> the color of the note </param>
    /// <returns> dark grey name color if the note is light, light grey otherwise</returns>
    public Color ChangeNameColor(Color noteColorSend)
    {
        float averageColor = (noteColorSend.r + noteColorSend.g + noteColorSend.b) / 3;

        Color textColor = averageColor > 0.5f ? new Color(0.2f, 0.2f, 0.2f, 0.7f) : new Color(0.5f, 0.5f, 0.5f, 0.5f);

        return textColor;
    }
}
